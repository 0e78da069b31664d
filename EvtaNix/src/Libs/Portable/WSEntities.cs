/*
 * Data shapes for server replies: WSResponseEntity wraps a payload of any IWSInfoEntity type in
 * its data property, and InfoToken is one such payload, with the field names of an OAuth 2.0 token
 * response.
 */
using EvtaNix.bl.contracts;

namespace EvtaNix.Libs.Portable
{
    //----------------------------------------------------------------------------------------------------------------

    #region SERVER RESPONSE

    public class WSResponseEntity<T> : WSResponseEntityBase<T>
        where T : IWSInfoEntity
    {
        #region PROPERTIES

        /// <summary>
        /// Overrides the base's payload property with a plain auto-property.
        /// </summary>
        public override T data { get; set; }

        #endregion

        #region CONSTRUCTORS

        public WSResponseEntity()
        {
        }

        #endregion
    }

    #endregion

    //----------------------------------------------------------------------------------------------------------------

    #region INFO

    public class InfoToken : WSInfoEntityBase
    {
        #region PROPERTIES

        public string access_token { get; set; }

        public string refresh_token { get; set; }

        public string token_type { get; set; }

        /// <summary>
        /// Kept as a string, so it has to be parsed before it can be used as a number.
        /// </summary>
        public string expires_in { get; set; }

        #endregion

        #region CONSTRUCTORS

        public InfoToken() : base() { }

        #endregion
    }

    #endregion
}
