/*
 * Declares the shared contracts of the program: a task lifecycle base, event source, supplier,
 * observer and pool interfaces, encryption and app-domain hooks, callback delegates, two data
 * structs and a web service contract. Nearly every task and service member reports its outcome as
 * an int code, so callers must check the returned value. IBaskTask is inherited by the event,
 * source, supplier and pool interfaces, so each of them carries the same Config, TaskName and
 * lifecycle calls. Events travel as a DJEventHead plus a Hashtable item map, the pair used by the
 * parse, processor, observer and subject contracts alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Security.Cryptography.Xml;

namespace ZentaVio
{
	/// <summary>
	/// Splits a task's life into separate calls, from InitializeTask through FinishTask, each
	/// returning an int code. The interface does not enforce any order among them, so implementers
	/// and callers must agree on the sequence themselves.
	/// </summary>
	public interface IBaskTask
	{
		//DJ's initialize tasks 
		DJXmlConfig Config { get; }

		string TaskName { get; set; }

		int InitializeTask();

		int StartTask(int threads);
		int ServiceTask();
		int IdleTask();

		int SuspendTask(int value);

		int ExitTask();

		int FinishTask();

		/// <summary>
		/// The report is written into a StringBuilder the caller supplies, and the result is
		/// returned as an int code.
		/// </summary>
		int GetMonitorInfo(StringBuilder mesg, int type);
	}

	/// <summary>
	/// IBaskTask arrives twice here, directly and through IDJSourceBasicTask, but C# merges it into
	/// one set of members to implement.
	/// </summary>
	public interface IDJActiveCommBasicTask:IDJSourceBasicTask, IBaskTask
	{
		int SendCommandMessage(int type, int source, string mesg, StringBuilder input);

		/// <summary>
		/// Takes the same arguments as SendCommandMessage plus a DJFuture&lt;int&gt;.
		/// </summary>
		int AsyncSendCommandMessage(int type, int source, string mesg, StringBuilder input, DJFuture<int> future);
	}

	/// <summary>
	/// Both byte-array and string overloads are declared, so an implementer must supply both pairs.
	/// The two object parameters are untyped, so their meaning is fixed only by each
	/// implementation.
	/// </summary>
	public interface IDJBrokerEncrypt
	{
		int Init(object obj);

		byte[] Encrypt(byte[] value, object obj, object obj1);

		byte[] Decrypt(byte[] value, object obj, object obj1);

		string Encrypt(string value, object obj, object obj1);

		string Decrypt(string value, object obj, object obj1);

		int Close();
	}

	/// <summary>
	/// Implementers must provide Dispose from IDisposable as well as the split managed and
	/// unmanaged release methods and Close.
	/// </summary>
	public interface IDJDisposable : IDisposable
	{
		void DisposeManaged();
		void DisposeUnManaged();
		void Close();
	}

	public interface IDJMethodRequest
	{
		int Call();
	}

	public interface IDJSingleton
	{
		int Initialize(string config);
	}

	/// <summary>
	/// Context, Token and Pool are plain objects, so every user of a context must cast them to the
	/// types its pool actually stores.
	/// </summary>
	public interface IDJResourceContext
	{
		object Context { get; set; }

		int Status { get; set; }

		int Index { get; set; }

		object Token { get; set; }

		object Pool { get; set; }

		void Init();

		void Start();

		void Reset();
	}

	public interface IDJEventBasicTask : IBaskTask
	{
		DJPerformanceMeasure Measure { get; set; }

		int SendMessage(DJEventContent data);
	}

	public interface IDJEventProcessor
	{
		void ProcessEvent(DJEventHead head, Hashtable itemMap);

		int ProcessEventBefore();

		int ProcessEventAfter();
	}

	public interface IDJEventParse
	{
	        //DJParse's parse and combine,must override the two methods
		#region
		//stream => eventmap
		int Serialize(string mesg, EventParseSerializeCallback callback);

		//stream => eventmap
		int Serialize(string mesg, ref Hashtable itemMap);

		//eventmap => stream,
		int Deserialize(Hashtable itemMap, EventParseDeserializeCallback callback);

		//eventmap => stream
		string Deserialize(Hashtable itemMap);
		#endregion
	}

	/// <summary>
	/// Observers are registered and removed per event name, together with an extra untyped object.
	/// </summary>
	public interface IDJEventSupplier : IDJEventBasicTask, IBaskTask
	{
		//event supplier,register listen
		int AddEventListen(string eventName, IDJObserver observer, Object obj);

		int RemoveEventListen(string eventName, IDJObserver observer, Object obj);
	}

	public interface IDJObserver
	{
		string ObserverName { get; set; }

		/// <summary>
		/// Filter and Update receive the same head and item map.
		/// </summary>
		bool Filter(DJEventHead head, Hashtable itemMap);

		void Update(DJEventHead head, Hashtable itemMap);
	}

	public interface IDJSubject
	{
		int AddObserver(IDJObserver observer);

		int RemoveObserver(IDJObserver observer);

		void Notify(DJEventHead head, Hashtable itemMap);
	}

	public interface IDJSendMessage
	{
		int Code { get; }

		int SendMessage(DJEventContent data);
	}

	public interface IDJService
	{
		string ServiceName { get; set; }

		DJXmlConfig Config { get; }

		int InitializeService();
		int StartService();

		int SuspendService(int value);

		int FinishService();

		int GetCommInfo(StringBuilder mesg, int type);
	}

	public interface IDJAPPDomainProxy
	{
		int Init(string param);

		int Start(string param);

		void SetMessage1(byte[] buffer);
		void SetMessage2(string eventName, byte[] buffer);
		void SetMessage3(System.Collections.Generic.Dictionary<string,string> itemMap);

		string GetMessage1(byte[] buffer);
		string GetMessage2(string eventName, byte[] buffer);
		string GetMessage3(System.Collections.Generic.Dictionary<string, string> itemMap);

		int Finish(string param);
	}

	//DJSourceBasicTask:event => received event from listen=>
	//send to the TaskProcessor
	public interface IDJSourceBasicTask : IBaskTask
	{
		int AddTask(IDJEventBasicTask task);

		int RemoveTask(IDJEventBasicTask task);

		//distribute the event to the processor and contents
		int DispatchEvent();
	}

	//DJTaskPoolProcessor : event=>token=>contents=>event, use with DJTask
	public interface IDJTaskPoolProcessor : IDJEventBasicTask, IBaskTask, IDJEventProcessor
	{
		//try to get an idle processor to process the request
		void SendBuildResource(int kind, string value, string mesg);

		//finish the job ,and return the token context to idle
		void CheckInResource(Object obj);

		string ID { get; }

		int WaitTimeout { get; }

		int TotalProcessor { get; }

		int HightWaterMark { get; }

	}


	//IDJTaskContentProcessor:used with DJIOCP,DJPoolHttp,DJPoolTcp,except first token
	//DJIOCP:event=>token=>contents=>event
	public interface IDJTaskContentProcessor : IDJEventBasicTask, IBaskTask, IDJEventProcessor
	{
		IDJTaskPoolProcessor PoolProcessor { get; set; }

		int Index { get; set; }

		int Used { get; set; }

		string ID { get; set; }

		int CanResourceInit { get; set; }

	}

	/// <summary>
	/// Enqueue returns nothing, while Dequeue and Peek hand the element back through a ref
	/// parameter and return an int code. Callers should test that code before trusting the value
	/// left in item.
	/// </summary>
	public interface IDJThreadSafeQueue<T>
	{
		void Enqueue(T item);
		int Dequeue(ref T item);
		int Peek(ref T item);
		int EnqueueToHead(T item);
		int GetCount();
	}

	public delegate void DJAgendaCallback(DJEventHead head, Hashtable itemMap);
	public delegate void DJEventProcessorCallback(object token);
	public delegate void DJLookupAsyncResponseCallback<T>(T doc);
	public delegate void DJTaskContentCallBack(int mode, DJTaskContent content);
	public delegate void DJAsyncRequestsCallback(int mode, DJAsyncRequests requests);
	public delegate void DJAsyncRequestCallback(int mode, DJAsyncRequest request);
	public delegate void DJAsyncRequestJobObjCallback();
	public delegate void DJWCFStreamWriterDelegate(Stream output);

	public delegate string DJAsyncRequestConvertReceiveCallback();
	public delegate string DJAsyncRequestConvertResponseCallback();
	public delegate string DJAsyncRequestDummyCallback(DJAsyncRequestDummy request);
	public delegate void EventParseDeserializeCallback(string content);

	public delegate void EventParseSerializeCallback(Hashtable itemMap);
	public delegate void EventParseSerializeExtCallback(Hashtable itemMap, StringBuilder xmlSB);

	/// <summary>
	/// Most fields are strings, TTimeout among them, while Grou and Prio are ints. As a struct it
	/// is copied whole on assignment.
	/// </summary>
	public struct DJConnConfigStruct
	{
		public string Local;
		public string Remote;
		public string User;
		public string Pass;
		public string Dest;
		public string Cook;
		public string Obje;
		public string Remo;
		public string TTimeout;
		public int Grou;
		public int Prio;
	}

	/// <summary>
	/// Assigning or passing this struct copies its fields, but ItemMap and Obj are references, so
	/// every copy still points at the same Hashtable and object.
	/// </summary>
	public struct DJEventContent
	{
		public DJEventHead Head;
		public string Body;
		public object Obj; //to store anytype Object 
		public Hashtable ItemMap;
	}

	/// <summary>
	/// Exposes two GET operations that take no body and two POST operations that receive the raw
	/// request Stream. Each returns an untyped Message, so the implementation must build the whole
	/// response itself.
	/// </summary>
	[ServiceContract(Namespace = "http://www.vendor.example/WCFServiceHost")]
	public interface IDJWCFServiceHostInterface
	{
        [OperationContract]
        [WebGet(UriTemplate = "GetMessage")]
        System.ServiceModel.Channels.Message GetMessage();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetMessagePost")]
        System.ServiceModel.Channels.Message GetMessagePost(Stream fileContents);

        [OperationContract]
        [WebGet(UriTemplate = "SetMessage")]
        System.ServiceModel.Channels.Message SetMessage();

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SetMessagePost")]
        System.ServiceModel.Channels.Message SetMessagePost(Stream fileContents);
	}
}
