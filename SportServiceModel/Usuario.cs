/*
 * Describes an application user tied to a venue, with login data and a role code from which
 * PuedeRegistrarEstanciasAnteriores derives a permission.
 */
using AlveRen.Sql;
using System;

namespace SportServiceModel
{
    public class Usuario
    {
        [Campo("Id", true)]
        public string Id { get; set; }

        [Campo("Entidad", typeof(Entidad))]
        public Entidad Entidad { get; set; }

        [Campo("Nombre")]
        public string Nombre { get; set; }

        [Campo("Login")]
        public string Login { get; set; }

        [Campo("Contrasena")]
        public string Contrasena { get; set; }

        [Campo("Rol")]
        public string Rol { get; set; }

        /// <summary>
        /// True only for the exact, case-sensitive role ADMINISTRADOR; any other value, null
        /// included, gives false.
        /// </summary>
        public Boolean PuedeRegistrarEstanciasAnteriores
        {
            get
            {
                if(this.Rol == "ADMINISTRADOR")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

}
