/*
 * Callbacks through which web-service results come back, each generic over the IWSInfoEntity type
 * of the call: typed or raw-string responses, errors, token refresh outcomes, byte payloads, a
 * missing connection, and simulated responses with their JSON values.
 */
using System;
using System.Collections.Generic;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Libs.Shared;

namespace EvtaNix.Libs.Portable
{
    public interface IWSResponseCallback
	{
		void WSResponseCallback<T>(T response) where T :IWSInfoEntity;

        void WSStringResponseCallback<T>(string response) where T : IWSInfoEntity;
		
		void WSErrorCallback<T>(Exception e) where T : IWSInfoEntity;

        void WSTokenUpdateCallback<T>(WSLogin loginInfo) where T : IWSInfoEntity;

        void WSTokenErrorCallback<T>(Exception e) where T : IWSInfoEntity;


        void WSBytesCallback<T>(T response, byte[] byteArray) where T : IWSInfoEntity;

        void WSNoConnection<T>() where T : IWSInfoEntity;

        /// <summary>
        /// The dictionary is optional extra detail and defaults to null.
        /// </summary>
        void WSReportError(Exception e, Dictionary<string, string> dictionary = null);

        void WSSimulatedResponse<T>(T response, WSJsonModelBase values) where T : IWSInfoEntity;
    }
}
