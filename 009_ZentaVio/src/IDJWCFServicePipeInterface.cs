/*
 * WCF service contract in which every member is an OperationContract. Init, Start and Finish take
 * a string and return an int status.
 */
namespace ZentaVio
{
    using System.Collections.Generic;
    using System.ServiceModel;

    [ServiceContract]
    public interface IDJWCFServicePipeInterface
    {
        [OperationContract]
        int Init(string param);

        [OperationContract]
        int Start(string param);

        /// <summary>
        /// The SetMessage variants return nothing and take a buffer, an event name plus buffer, or
        /// a string dictionary.
        /// </summary>
        [OperationContract]
        void SetMessage1(byte[] buffer);

        [OperationContract]
        void SetMessage2(string eventName, byte[] buffer);

        [OperationContract]
        void SetMessage3(Dictionary<string, string> itemMap);


        /// <summary>
        /// The GetMessage variants mirror the SetMessage inputs but return a string.
        /// </summary>
        [OperationContract]
        string GetMessage1(byte[] buffer);

        [OperationContract]
        string GetMessage2(string eventName, byte[] buffer);

        [OperationContract]
        string GetMessage3(Dictionary<string, string> itemMap);


        [OperationContract]
        int Finish(string param);
    }
}
