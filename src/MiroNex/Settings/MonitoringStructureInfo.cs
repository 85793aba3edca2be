/*
 * Describes the monitored system as a tree: a system id with servers, and each server with its
 * cameras. The three types use different equality rules. Cameras compare id, name and IP. Servers
 * compare only their id, which also drives GetHashCode and object Equals. The structure compares
 * its system id and checks that both server lists contain each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace MiroNex.Settings
{
    [Serializable]
    [GardalorSerializable]
    public class MonitoringCameraInfo:IEquatable<MonitoringCameraInfo>
    {
        public MonitoringCameraInfo( string cameraName, string cameraIp, Guid cameraId)
        {
            CameraId = cameraId;
            CameraName = cameraName;
            CameraIp = cameraIp;
        }
        public Guid CameraId { get; }
        public string CameraName { get; }
        
        public string CameraIp { get; }
        
        public bool Equals(MonitoringCameraInfo other)
        {
            if (other == null)
                return false;

            // Strings are compared with ordinal ==, so two null names or IPs count as equal.
            if (CameraId != other.CameraId) return false;
            if (CameraName != other.CameraName) return false;
            if (CameraIp != other.CameraIp) return false;

            return true;
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class MonitoringServerInfo:IEquatable<MonitoringServerInfo>
    {
        public MonitoringServerInfo(string serverName, string serverIp, Guid serverId, List<MonitoringCameraInfo> cameraInfos)
        {
            ServerId = serverId;
            CameraInfos = cameraInfos;
            ServerName = serverName;
            ServerIp = serverIp;
        }
        public Guid ServerId { get;}
        public string ServerName { get;}
        
        public string ServerIp { get;}
        public List<MonitoringCameraInfo> CameraInfos { get; }

        public bool Equals(MonitoringServerInfo other)
        {
            if (other == null)
                return false;

            // Name, IP and camera list are ignored. Two servers with the same id but different
            // cameras count as equal, so structure equality does not notice camera changes.
            if (ServerId != other.ServerId) return false;

            return true;
        }
        public override bool Equals(object other)
        {
            if (!(other is MonitoringServerInfo monitoringServerInfo))
                return false;
            return Equals(monitoringServerInfo);
        }

        public override int GetHashCode()
        {
            // Hashing by id alone matches Equals, so equal servers land in the same hash bucket.
            return ServerId.GetHashCode();
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class MonitoringStructureInfo:IEquatable<MonitoringStructureInfo>
    {
        public MonitoringStructureInfo(Guid systemId, List<MonitoringServerInfo> servers)
        {
            SystemId = systemId;
            // A null list becomes empty, so Equals can read Count without a null check.
            Servers = servers??new List<MonitoringServerInfo>();
        }

        public Guid SystemId { get; }
        public List<MonitoringServerInfo> Servers {get; }

        public bool Equals(MonitoringStructureInfo other)
        {
            if (other == null)
                return false;

            if (SystemId != other.SystemId) return false;
            // The count check and two-way Contains together handle a mismatch: [A, A] vs [A, B]
            // passes the first loop but fails on B. Duplicates can still pass: [A, A, B] vs [A, B,
            // B] passes both loops and counts as equal.
            if(Servers.Count != other.Servers.Count) return false;
            foreach (var server in Servers)
            {
                // List.Contains uses the server's IEquatable Equals, so this matches on ServerId.
                // Each loop scans the other list, giving quadratic time in the number of servers.
                if(!other.Servers.Contains(server))
                    return false;
            }
            foreach (var server in other.Servers)
            {
                if(!Servers.Contains(server))
                    return false;
            }

            return true;
        }
    }
}
