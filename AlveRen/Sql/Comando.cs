using System.Collections.Generic;

namespace AlveRen.Sql
{
    public enum TipoRespuesta
    {
        Ok,
        ErrorInterno,
        ErrorInvalidos
    }

    /// <summary>
    /// The answer to a save: its kind, the text shown to the user and the saved row's Id.
    /// </summary>
    public class Comando
    {
        public List<string> Validaciones { get; set; } = new List<string>();
        public TipoRespuesta TipoRespuesta { get; set; }
        public string Error { get; set; }
        public string RootId { get; set; }
    }
}
