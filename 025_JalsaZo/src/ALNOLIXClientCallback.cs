/*
 * Callback signatures: OK and error handlers receive the agent, object, code and message, and the
 * query handler returns a string reply.
 */
using System;

namespace JalsaZo
{
	public delegate void ALNOLIXClientAgentOKCallback(String agentName, String objName, String code, String mesg);
	public delegate void ALNOLIXClientAgentErrorCallback(String agentName, String objName, String code, String mesg);
	public delegate String ALNOLIXClientAgentQueryCallback(String agentName, String command, String param);
}
