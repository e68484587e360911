using Core.Security;
using Newtonsoft.Json;
using System;
using System.IO;

namespace knowledgeMANAGER.Services.Utils
{
    /// <summary>
    /// Appends to and reads the change log created at startup in CRUDLog/CRUDLOG.txt under the base
    /// directory.
    /// </summary>
    public static class CRUDLogUtils
    {
        // Directorio y ruta del archivo de log
        private static readonly string logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CRUDLog");

        private static readonly string logFilePath = Path.Combine(logDirectory, "CRUDLOG.txt");

        static CRUDLogUtils()
        {
            // Verifica y crea la carpeta de logs si no existe
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }
        }

        // Método para escribir en el archivo de texto
        public static void WriteLog(string message)
        {
            // Opens in append mode, creating the file if missing; each call opens and closes the
            // file.
            using (StreamWriter writer = new StreamWriter(logFilePath, true))
            {
                writer.WriteLine(message);
            }
        }

        /// <summary>
        /// Returns the whole log, or an empty string with errorMessage set when the file is missing
        /// or reading fails.
        /// </summary>
        public static string ReadCRUDLog(ref string errorMessage)
        {
            try
            {
                // Ruta base donde se encuentra el archivo de log
                string logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CRUDLog");
                string filePath = Path.Combine(logDirectory, "CRUDLOG.txt");

                // Verifica si el archivo existe
                if (File.Exists(filePath))
                {
                    // Lee y retorna el contenido del archivo de log
                    return File.ReadAllText(filePath);
                }
                else
                {
                    errorMessage = "Log file not found.";
                    return string.Empty;
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return string.Empty;
            }
        }

    }
}
