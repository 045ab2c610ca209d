/*
 * Declares callback signatures for agent results: success and error notifications, and queries
 * that return a string reply.
 */
using ZentaVio;


namespace DallaRa
{
	public delegate void ALNOLIXAgentOKCallback(string agentName, string objName, string code, string mesg);
	public delegate void ALNOLIXAgentErrorCallback(string agentName, string objName, string code, string mesg);
	public delegate string ALNOLIXAgentQueryCallback(string agentName, string command, string param);
}
