/*
 * Builds English database connection data from settings and decodes the stored password with a
 * position-based hex scheme. Two public fields copy the indexer configuration and language from
 * the same settings when an instance is created.
 */
using Cake.Testing;
using Cake.Utilities;
using Microsoft.VisualBasic;
using System;
using System.Data;
using System.IO;
using System.Reflection;

namespace Nova.Integrity
{
    public class TesterBase : LicenseTesterBase
    {
        #region Methods


        /// <summary>
        /// The current directory is process-wide. Moving it to the running assembly's folder also
        /// changes how any later relative path in the process resolves.
        /// </summary>
        public static CAKEConnectionData LoadCakeConnectionDataBBDDEnglish()
        {
            // Forzar la ruta del settings
            System.Environment.CurrentDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var connectionData = new CAKEConnectionData
            {
                ConnectionType = (Cake.ConnectionFactory.Enums.CAKEDBConnectionType)Properties.SettingsEnglish.Default.DbType,
                DataBase = Properties.SettingsEnglish.Default.DbName,
                Server = Properties.SettingsEnglish.Default.DbServer,
                User = Properties.SettingsEnglish.Default.DbUser,
                Password = Properties.SettingsEnglish.Default.DbPassword
            };
            // A blank or whitespace password is passed through as is, without decoding.
            if (!string.IsNullOrWhiteSpace(connectionData.Password))
            {
                connectionData.Password = UnCiphString(connectionData.Password);
            }

            return connectionData;
        }

        /// <summary>
        /// Descifrar una cadena con el algoritmo de Cifrado
        /// </summary>
        /// <param name="strCipheredText">Texto cifrado</param>
        /// <returns>Texto sin cifrar</returns>
        internal static string UnCiphString(string strCipheredText)
        {
            var value = string.Empty;
            var actualValue = string.Empty;
            try
            {
                // Characters are read in pairs: an even position starts a pair and the next odd
                // position completes it. On odd-length input, the last unpaired character is
                // dropped.
                for (var i = 0; i < strCipheredText.Length; i++)
                {
                    if (i % 2 == 0)
                    {
                        actualValue = strCipheredText.Substring(i, 1);
                    }
                    else
                    {
                        actualValue += strCipheredText.Substring(i, 1);
                        // Each completed pair is read as a hexadecimal number; a pair that cannot
                        // be read ends in the catch below.
                        if (int.TryParse(Conversion.Int("&h" + actualValue).ToString(), out var number))
                        {
                            // The pair's index is subtracted from its value. For the pair at
                            // positions 4 and 5, (5 - 1) / 2 = 2 is taken off; for the first pair,
                            // 0.
                            var character = Strings.Chr(number - ((i - 1) / 2));
                            value += character.ToString();
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                }
                return value; // Texto original descifrado
            }
            catch (Exception ex)
            {
                // Failures are logged rather than thrown, and the literal "Error" is returned and
                // becomes the connection password.
                LogV15.GetInstance().WriteException(ex);
                return "Error";
            }
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Both fields read SettingsEnglish each time an instance is constructed.
        /// </summary>
        public byte indexConfigurationConnectionDataBBDDEnglish = Properties.SettingsEnglish.Default.IndexerConfiguration;
        public int LanguageJCConnectionDataBBDDEnglish = Properties.SettingsEnglish.Default.Language;

        #endregion Fields
    }
}
