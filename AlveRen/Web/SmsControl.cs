namespace AlveRen.Web
{
    public static class SmsControl
    {
        /// <summary>
        /// Sends the text through the web service's method EnviarSMS; false when it could not be sent.
        /// </summary>
        public static bool EnviarSMS(string telefono, string mensaje)
        {
            try
            {
                return WebQuery.RequestMethod<bool>("EnviarSMS", "telefono", telefono, "mensaje", mensaje);
            }
            catch
            {
                return false;
            }
        }
    }
}
