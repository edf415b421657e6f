/*
 * Describes a customer of the sports venues and the fixed list of identification document types a
 * customer can have. The fields tagged with Campo are the stored ones, while NombreCompleto and
 * Telefonos are computed from them on each read. Verificar gathers every missing or malformed
 * field into one Comando rather than stopping at the first, so a caller sees all messages
 * together.
 */
using AlveRen.Extensions;
using AlveRen.Sql;
using System;
using System.Collections.Generic;

namespace SportServiceModel
{
    public class Cliente
    {
        [Campo("Id", true)]
        public string Id { get; set; }

        [Campo("Entidad", typeof(Entidad))]
        public Entidad Entidad { get; set; }

        [Campo("Nombres")]
        public string Nombres { get; set; }

        [Campo("Apellidos")]
        public string Apellidos { get; set; }

        [Campo("Telefono1")]
        public string Telefono1 { get; set; }

        [Campo("Telefono2")]
        public string Telefono2 { get; set; }

        [Campo("Correo")]
        public string Correo { get; set; }

        [Campo("Identificacion")]
        public string Identificacion { get; set; }

        [Campo("TipoIdenticacion")]
        public string TipoIdenticacion { get; set; }


        public string NombreCompleto
        {
            get
            {
                // Always joins with one space, so a null Apellidos gives "Ana " and both names
                // null give a single space.
                return this.Nombres + " " + this.Apellidos;
            }
        }

        public string Telefonos
        {
            get
            {
                string texto = this.Telefono1;
                // The second number is appended only when it has visible text, e.g. "300" and
                // "301" give "300 - 301"; a blank Telefono2 leaves just Telefono1, which may
                // itself be null.
                if(!String.IsNullOrWhiteSpace(this.Telefono2))
                {
                    texto = texto + " - " + this.Telefono2;
                }
                return texto;
            }
        }

        /// <summary>
        /// Returns a Comando whose Validaciones holds one message per failed rule, in check order;
        /// an empty list means the customer passed, and Correo and Telefono2 may be left blank.
        /// </summary>
        public Comando Verificar()
        {
            Comando verificacion = new Comando();
            if (this.Entidad == null)
                verificacion.Validaciones.Add("La Entidad es Obligatoria.");
            
            if (String.IsNullOrWhiteSpace(this.Nombres))
                verificacion.Validaciones.Add("El Nombre es Obligatorio.");

            if (String.IsNullOrWhiteSpace(this.Apellidos))
                verificacion.Validaciones.Add("El Apellido es Obligatorio.");

            if (String.IsNullOrWhiteSpace(this.Telefono1))
                verificacion.Validaciones.Add("El Telefono1 es Obligatorio.");

            
            if (String.IsNullOrWhiteSpace(this.Identificacion))
                verificacion.Validaciones.Add("La Identificación es Obligatoria.");

            if (String.IsNullOrWhiteSpace(this.TipoIdenticacion))
                verificacion.Validaciones.Add("El Tipo de Identificación es Obligatorio.");

            // The format check runs only when some text is present, so a blank Correo passes but
            // "abc" is rejected through EsCorreoElectronico.
            if(!String.IsNullOrWhiteSpace(this.Correo))
                if(!this.Correo.EsCorreoElectronico())
                    verificacion.Validaciones.Add("El Correo no es valido.");

            return verificacion;
        }
    }

    public class TipoDocumento
    {
        public string Id { get; set; }
        public string Nombre { get; set; }

        /// <summary>
        /// Builds a new list on each call, so callers may change it freely; Id is the short code
        /// and Nombre the text shown.
        /// </summary>
        public static List<TipoDocumento> GetTiposDocumento()
        {
            List<TipoDocumento> tipos = new List<TipoDocumento>(){
                new TipoDocumento{
                    Id = "CC",
                    Nombre = "Cédula de Ciudadanía"
                },
                new TipoDocumento{
                    Id = "CE",
                    Nombre = "Cédula de Exranjeria"
                },
                new TipoDocumento{
                    Id = "NT",
                    Nombre = "Numero de Identificación Tributario (NIT)"
                }
            };

            return tipos;
        }
    }
}
