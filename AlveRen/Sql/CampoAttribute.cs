using System;

namespace AlveRen.Sql
{
    /// <summary>
    /// Maps a property to the column of the same class's table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CampoAttribute : Attribute
    {
        public string Nombre { get; }

        /// <summary>The row's key (Id).</summary>
        public bool Llave { get; }

        /// <summary>The column holds the Id of an object of this class.</summary>
        public Type Tipo { get; }

        /// <summary>An SQL expression read instead of the column; it is never written.</summary>
        public string subQuery { get; set; }

        public CampoAttribute(string nombre)
        {
            Nombre = nombre;
        }

        public CampoAttribute(string nombre, bool llave) : this(nombre)
        {
            Llave = llave;
        }

        public CampoAttribute(string nombre, Type tipo) : this(nombre)
        {
            Tipo = tipo;
        }
    }
}
