/*
 * Describes a payment made against a stay, plus the fixed list of payment methods. Pago refers to
 * its stay only through the Estancia Id string, not through an object. Verificar reports all
 * missing required fields in one Comando. GetMediosPago returns a new two-item list on each call;
 * Id is the short code and Nombre the text shown.
 */
using AlveRen.Sql;
using System;
using System.Collections.Generic;

namespace SportServiceModel
{
    public class Pago
    {
        [Campo("Id", true)]
        public string Id { get; set; }

        [Campo("Estancia")]
        public string Estancia { get; set; }

        [Campo("Fecha")]
        public DateTime Fecha { get; set; }

        [Campo("Valor")]
        public decimal Valor { get; set; }

        [Campo("MedioPago")]
        public string MedioPago { get; set; }

        [Campo("Comentarios")]
        public string Comentarios { get; set; }

        [Campo("TipoMedioPago")]
        public string TipoMedioPago { get; set; }
        
        [Campo("PagoToken")]
        public string PagoToken { get; set; }

        [Campo("PagoData")]
        public string PagoData { get; set; }

        public Comando Verificar()
        {
            Comando verificacion = new Comando();
            if (String.IsNullOrWhiteSpace(this.Estancia))
                verificacion.Validaciones.Add("La Estancia es Obligatoria.");

            // Zero or negative amounts are rejected. TipoMedioPago, PagoToken and PagoData are not
            // checked at all.
            if (this.Valor <= 0)
                verificacion.Validaciones.Add("El Valor es Obligatorio.");

            if (String.IsNullOrWhiteSpace(this.MedioPago))
                verificacion.Validaciones.Add("El Medio de pago es Obligatorio.");

            return verificacion;
        }


    }

    public class MedioPago
    {
        public string Id { get; set; }
        public string Nombre { get; set; }

        public static List<MedioPago> GetMediosPago()
        {
            List<MedioPago> medios = new List<MedioPago>()
            {
                new MedioPago() { Id = "EFECTIVO", Nombre = "Efectivo"},
                new MedioPago() { Id = "TARJETA", Nombre = "Tarjeta Debito/Credito"}
            };
            return medios;
        }
        

    }
}
