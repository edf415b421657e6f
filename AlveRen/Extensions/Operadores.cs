using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AlveRen.Extensions
{
    public static class Operadores
    {
        /// <summary>First letter upper case, the rest lower case.</summary>
        public static string Capitalize(this string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto;
            return texto.Substring(0, 1).ToUpper() + texto.Substring(1).ToLower();
        }

        public static bool EsCorreoElectronico(this string texto)
        {
            return texto != null && Regex.IsMatch(texto.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>The date as yyyyMMdd, read the same by any database language.</summary>
        public static string ToFechaDB(this DateTime fecha)
        {
            return fecha.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
        }

        /// <summary>The text trimmed, or null when it is blank.</summary>
        public static string ToTextDatabase(this string texto)
        {
            return string.IsNullOrWhiteSpace(texto) ? null : texto.Trim();
        }

        /// <summary>
        /// Splits a full name into given names and surnames: one word is a given name, two or three words
        /// start with one given name, four or more with two.
        /// </summary>
        public static Persona OrdenarNombre(this string nombreCompleto)
        {
            string[] palabras = (nombreCompleto ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int cantNombres = palabras.Length >= 4 ? 2 : 1;
            return new Persona
            {
                Nombres = string.Join(" ", palabras, 0, Math.Min(cantNombres, palabras.Length)).ToTextDatabase(),
                Apellidos = palabras.Length > cantNombres ? string.Join(" ", palabras, cantNombres, palabras.Length - cantNombres) : null
            };
        }
    }

    public class Persona
    {
        public string Nombres { get; set; }
        public string Apellidos { get; set; }
    }
}
