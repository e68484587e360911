// Stand-in for the Command Line Parser library in its 1.9 API (namespaces CommandLine and
// CommandLine.Text), which the editor's App.Options (025) is written against. The served
// CommandLineParser 2.9.1 has another API under the same names (no DefaultValue on Option, no
// ValueList or HelpOption, no ParseArguments(args, options) filling an object), and an
// attribute can't gain named properties from outside, so the two can't be mixed: this small
// parser replaces it. Options are "-x value", "--name value", "--name=value"; a bool option
// takes no value; other tokens go to the [ValueList] property.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CommandLine
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public char ShortName { get; private set; }

        public string LongName { get; private set; }

        public string HelpText { get; set; }

        public object DefaultValue { get; set; }
    }

    /// <summary>Marks the list property that takes the arguments that are not options.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValueListAttribute : Attribute
    {
        public ValueListAttribute(Type concreteType)
        {
            ConcreteType = concreteType;
        }

        public Type ConcreteType { get; private set; }

        /// <summary>The most values taken; more make the parse fail. -1 for no limit.</summary>
        public int MaximumElements { get; set; } = -1;
    }

    /// <summary>Marks the method that returns the usage text; "--help" asks for it.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HelpOptionAttribute : Attribute
    {
    }

    public class Parser
    {
        public static Parser Default { get; } = new Parser();

        /// <summary>Fills the options object from args; false when they don't parse or ask for help.</summary>
        public bool ParseArguments(string[] args, object options)
        {
            var props = options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            var named = props.Select(p => new { Prop = p, Opt = p.GetCustomAttribute<OptionAttribute>() }).Where(x => x.Opt != null).ToList();
            var valueProp = props.FirstOrDefault(p => p.GetCustomAttribute<ValueListAttribute>() != null);
            IList values = null;
            if (valueProp != null)
            {
                values = (IList)Activator.CreateInstance(valueProp.GetCustomAttribute<ValueListAttribute>().ConcreteType);
                valueProp.SetValue(options, values);
            }
            foreach (var x in named.Where(x => x.Opt.DefaultValue != null))
                x.Prop.SetValue(options, x.Opt.DefaultValue);

            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg.Length < 2 || arg[0] != '-')
                {
                    if (values == null)
                        return false;
                    values.Add(arg);
                    continue;
                }
                if (arg == "--help")
                    return false;
                string name = arg.StartsWith("--") ? arg.Substring(2) : arg.Substring(1);
                string value = null;
                int eq = name.IndexOf('=');
                if (eq >= 0)
                {
                    value = name.Substring(eq + 1);
                    name = name.Substring(0, eq);
                }
                bool isLong = arg.StartsWith("--");
                var opt = named.FirstOrDefault(x => isLong ? x.Opt.LongName == name : name.Length == 1 && x.Opt.ShortName == name[0]);
                if (opt == null)
                    return false;
                var type = opt.Prop.PropertyType;
                if (type == typeof(bool) && value == null)
                {
                    opt.Prop.SetValue(options, true);
                    continue;
                }
                if (value == null)
                {
                    if (++i >= args.Length)
                        return false;
                    value = args[i];
                }
                try
                {
                    opt.Prop.SetValue(options, TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value));
                }
                catch (Exception)
                {
                    return false;
                }
            }
            var max = valueProp?.GetCustomAttribute<ValueListAttribute>().MaximumElements ?? -1;
            return max < 0 || values == null || values.Count <= max;
        }
    }
}

namespace CommandLine.Text
{
    public class HeadingInfo
    {
        readonly string _text;

        public HeadingInfo(string programName, string version)
        {
            _text = programName + " " + version;
        }

        public override string ToString() => _text;
    }

    public class CopyrightInfo
    {
        readonly string _text;

        public CopyrightInfo(string author, params int[] years)
        {
            _text = "Copyright (C) " + string.Join(", ", years) + " " + author;
        }

        public override string ToString() => _text;
    }

    /// <summary>The usage text: heading, copyright, the lines before the options, then the options.</summary>
    public class HelpText
    {
        readonly StringBuilder _pre = new StringBuilder();
        readonly StringBuilder _options = new StringBuilder();

        public HeadingInfo Heading { get; set; }

        public CopyrightInfo Copyright { get; set; }

        public bool AdditionalNewLineAfterOption { get; set; }

        public bool AddDashesToOption { get; set; }

        public void AddPreOptionsLine(string line)
        {
            _pre.AppendLine(line);
        }

        /// <summary>Lists each [Option] of the options object with its help text.</summary>
        public void AddOptions(object options)
        {
            string dash = AddDashesToOption ? "-" : "";
            foreach (var p in options.GetType().GetProperties())
            {
                var opt = p.GetCustomAttribute<CommandLine.OptionAttribute>();
                if (opt == null)
                    continue;
                string names = dash + opt.ShortName + ", " + dash + dash + opt.LongName;
                _options.AppendLine("  " + names.PadRight(24) + opt.HelpText);
                if (AdditionalNewLineAfterOption)
                    _options.AppendLine();
            }
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            if (Heading != null)
                text.AppendLine(Heading.ToString());
            if (Copyright != null)
                text.AppendLine(Copyright.ToString());
            return text.Append(_pre).Append(_options).ToString();
        }

        public static implicit operator string(HelpText help) => help.ToString();
    }
}
