/*
 * Callbacks a caller receives when a web-service request ends: success with an entity, raw string
 * or bytes, error outcomes including authorization and lost connection, token refresh, and error
 * reporting. EditImageManager implements it by forwarding to another instance.
 */
using System;
using EvtaNix.bl.contracts;
using EvtaNix.Libs.Portable;
using System.Collections.Generic;

namespace EvtaNix.Libs.Shared
{

	public interface IWSDelegate
	{
		void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true);
        void StringResponseSuccess<T>(string response) where T : IWSInfoEntity;
        void ResponseInfoError(IWSInfoEntity response);
        void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "") where T : IWSInfoEntity;
        void TokenUpdateSuccess<T>() where T : IWSInfoEntity;
        void AuthorizationError();
        void NoConnection();

        void ByteResponseSuccess(IWSInfoEntity info, byte[] byteArray);

        void ReportError(Exception e, Dictionary<string, string> dictionary = null);
    }
}
