namespace CyreLia
{
    /// <summary>
    /// 錯誤通知 (agentName, objName, code, data)
    /// </summary>
    public delegate void TalteVelAgentErrorCallback(string agentName, string objName, string code, string data);

    /// <summary>
    /// 成功通知 (agentName, objName, code, data)
    /// </summary>
    public delegate void TalteVelAgentOKCallback(string agentName, string objName, string code, string data);

    /// <summary>
    /// WebSocket 訊息通知 (agentName, json)
    /// </summary>
    public delegate void TalteVelAgentWebSocketCallback(string agentName, string message);
}
