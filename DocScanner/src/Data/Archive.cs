/*
 * Defines a query filter and a stored archive record. Filter's defaults cover the last month up to
 * now, "-1" for Activity and the current year for Period. All of these are taken when the object
 * is built.
 */
using System;

namespace DocScanner.Data
{
    public class Filter
    {
        // Propiedades tipadas
        public DateTime StartDate { get; set; } = DateTime.Now.AddMonths(-1); // Rango de 1 mes
        public DateTime EndDate { get; set; } = DateTime.Now;
        public string Activity { get; set; } = "-1";
        public string Period { get; set; } = DateTime.Now.Year.ToString(); // Año actual por defecto
        public bool Processed { get; set; } // Propiedades booleanas

        // Método para sobrecargar el método ToString y generar la cadena de consulta
        public override string ToString()
        {
            // Each pair starts with '&', so the text must follow existing query parameters. Dates
            // keep only the day, and Processed becomes 1 or 0.
            return $"&StartDate={StartDate:yyyy-MM-dd}" +
                   $"&EndDate={EndDate:yyyy-MM-dd}" +
                   $"&Processed={(Processed ? "1" : "0")}" +
                   $"&Activity={Activity}" +
                   $"&Period={Period}";
        }
    }

    public class Archive
    {
        // A null id lets SQLite number the rows from 1 again after DeleteAllPDFs.
        [SQLite.PrimaryKey]
        public int? Id { get; set; }
        public string FileName { get; set; } = string.Empty;
        public string Dir { get; set; } = string.Empty;
        public byte[] ByteArray { get; set; }
    }
}
