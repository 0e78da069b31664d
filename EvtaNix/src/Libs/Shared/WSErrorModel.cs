/*
 * Holds an error message and a numeric status code; the one-argument constructor sets only the
 * message, leaving status_code at zero.
 */
namespace EvtaNix.Libs.Shared
{
    public class WSErrorModel
    {

        #region Constructor

        public WSErrorModel() { }

        public WSErrorModel(string message)
        {
            this.message = message;
        }

        #endregion


        #region Propiedades

        public string message { get; set; }

        public int status_code { get; set; }

        #endregion
    }
}
