/*
 * Holds the fixed text of the what's-new message. The intro ends with a blank line and the feature
 * list has one CRLF-separated item per line, so the intro followed by the list forms the full
 * message.
 */
using System;
using System.ComponentModel;

namespace FluentEditor2015
{
    public static class NewFeatureList
    {
        public static String FE_NEW_FEATURES_INTRO = "Welcome to Fluent Editor 2015.\r\nThis release comes with a several new features and functionalities:" + "\r\n\r\n";

        public static String FE_NEW_FEATURES = "- New license terms: Fluent Editor is free for personal, academics and small professional teams" + "\r\n" +
        "- Annotations for whole sentences" + "\r\n" +
        "- Improved OntologyUploader functionality" + "\r\n" +
        "- Improved LordarioMode functionality" + "\r\n" +
        "- Various performance improvements and bugfixes" + "\r\n" +
        "- Compatible with Lordario Server with SDK RC2" + "\r\n" +
        "- Compatible with Protege 5.0.0";
    }
}
