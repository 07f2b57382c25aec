/*
 * Describes a server entry by name, IP address and database type, plus flags for list membership
 * and the current server.
 */
using System;

namespace BraroLin.TeldeLin.Mobile.Client.Utilities
{
  class ServerWrapper : IEquatable<ServerWrapper>
  {
    public string ServerName { get; set; }
    public string IpAddress { get; set; }
    public string DataBaseType { get; set; }
    public bool InServerList { get; set; }
    public bool IsCurrentServer { get; set; }

    /// <summary>
    /// Copies the name, address and type, but keeps this entry's InServerList and IsCurrentServer
    /// flags.
    /// </summary>
    public void RefreshServer(ServerWrapper newServer)
    {
      ServerName = newServer.ServerName;
      IpAddress = newServer.IpAddress;
      DataBaseType = newServer.DataBaseType;
    }

    public bool Equals(ServerWrapper other)
    {
      // Only IpAddress is compared, so entries with the same address and different names count as
      // equal.
      return IpAddress == other.IpAddress;
    }

    public override string ToString()
    {
      string serverString = string.Format("Имя сервера = \"{0}\", IP адрес = \"{1}\", Тип базы = \"{2}\"", ServerName,
                                          IpAddress, DataBaseType);
      return serverString;
    }
  }
}
