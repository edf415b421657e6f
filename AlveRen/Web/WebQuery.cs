using AlveRen.Sql;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace AlveRen.Web
{
    /// <summary>
    /// Client of the web service: GetData reads rows, SetData saves an object, Methods runs a named method.
    /// </summary>
    public static class WebQuery
    {
        public static string UrlGetData;
        public static string UrlSetData;
        public static string UrlMethods;

        public static List<string> ListUrlRequest { get; } = new List<string>();

        private static readonly HttpClient cliente = new HttpClient();

        private static string Post(string url, params string[] nombreValor)
        {
            lock (ListUrlRequest)
                ListUrlRequest.Add(url);

            List<KeyValuePair<string, string>> campos = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < nombreValor.Length; i += 2)
                campos.Add(new KeyValuePair<string, string>(nombreValor[i], nombreValor[i + 1] ?? ""));

            using (HttpResponseMessage respuesta = cliente.PostAsync(url, new FormUrlEncodedContent(campos)).GetAwaiter().GetResult())
            {
                string texto = respuesta.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!respuesta.IsSuccessStatusCode)
                    throw new Exception(texto);
                return texto;
            }
        }

        /// <summary>
        /// Rows of class T that meet the SQL condition filtro, limited to the entity when one is given.
        /// A failed call gives an empty list.
        /// </summary>
        public static List<T> GetWebList<T>(string filtro, string entidad = null)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<T>>(Post(UrlGetData + typeof(T).Name, "filtro", filtro, "entidad", entidad)) ?? new List<T>();
            }
            catch
            {
                return new List<T>();
            }
        }

        /// <summary>
        /// Runs the object's own Verificar() first: any Validaciones are answered as ErrorInvalidos and
        /// nothing is sent. Otherwise the object is inserted (no Id) or updated, and its Id comes back as RootId.
        /// </summary>
        public static Comando SaveObject(object objeto)
        {
            Comando verificacion = objeto.GetType().GetMethod("Verificar", Type.EmptyTypes)?.Invoke(objeto, null) as Comando;
            if (verificacion != null && verificacion.Validaciones.Count > 0)
            {
                verificacion.TipoRespuesta = TipoRespuesta.ErrorInvalidos;
                verificacion.Error = string.Join(Environment.NewLine, verificacion.Validaciones);
                return verificacion;
            }

            try
            {
                return JsonConvert.DeserializeObject<Comando>(Post(UrlSetData, "entidad", objeto.GetType().Name, "objeto", JsonConvert.SerializeObject(objeto)));
            }
            catch (Exception ex)
            {
                return new Comando { TipoRespuesta = TipoRespuesta.ErrorInterno, Error = ex.Message };
            }
        }

        /// <summary>
        /// Calls a method of the web service with name/value pairs. Throws on failure.
        /// </summary>
        public static T RequestMethod<T>(string metodo, params string[] nombreValor)
        {
            return JsonConvert.DeserializeObject<T>(Post(UrlMethods + metodo, nombreValor));
        }
    }
}
