/*
 * Sends one UDP datagram to a given address and port from every IPv4 address on every network
 * interface that is up, so that a broadcast leaves through each attached network. For each
 * address, a new socket with broadcasting enabled is bound to that address on GplPort, used for
 * one SendTo, and then disposed. A failure on one interface is swallowed so the others still send,
 * and outer failures are ignored as well, so the caller gets no error.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Ralvenia.Common.Communication.Protocols.GplDiscovery;

/// <summary>
/// Concrete broadcast implementation that probes every active IPv4 interface.
/// </summary>
public class BroadcastMulti : BroadcastBase
{
    protected override void OnSendBuffer(byte[] Buffer, string SendIp, int SendPort)
    {
        // Parse runs before the try, so a malformed SendIp throws straight to the caller instead
        // of being swallowed.
        var endPoint = new IPEndPoint(IPAddress.Parse(SendIp), SendPort);
        try
        {
            var interfaces = NetworkInterface
                .GetAllNetworkInterfaces()
                .Where(adapter => adapter.Supports(NetworkInterfaceComponent.IPv4))
                .Where(adaptor => adaptor.OperationalStatus == OperationalStatus.Up)
                .ToArray();

            foreach (var networkInterface in interfaces)
            {
                try
                {
                    var unicastAddresses = networkInterface
                        .GetIPProperties()
                        .UnicastAddresses
                        .Where(ua => ua.Address.AddressFamily == AddressFamily.InterNetwork)
                        .ToArray();

                    foreach (var unicastAddress in unicastAddresses)
                    {
                        using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                        {
                            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                            socket.ReceiveTimeout = ReceiveTimeout;
                            // Binding to the interface's own address makes the datagram leave
                            // through that interface; if Bind throws, the catch below skips that
                            // interface's remaining addresses.
                            var localEndPoint = new IPEndPoint(unicastAddress.Address, GplPort);
                            socket.Bind(localEndPoint);
                            socket.SendTo(Buffer, endPoint);
                        }
                    }
                }
                catch
                {
                    // skip individual interfaces that cannot be used
                }
            }
        }
        catch (Exception)
        {
        }
    }
}
