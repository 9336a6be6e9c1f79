using Assets.Scripts.Network.Tcp.Protocol;

namespace Assets.Scripts.Network.Tcp.Socket
{
  /// <summary>
  /// 비동기 패킷 수신 시 사용할 상태 객체(buffer)
  /// </summary>
  public class StateObject
  {
    public PacketDefaultHeader Header;

    public const int MaxBuffSize = 1024 * 4; //저장할 버퍼 크기 Max치를 설정하면 안된다. 패킷 헤더에서 읽는 길이값으로 BeginReceive되기 때문이다.

    /// <summary>
    /// Each StateObject gets its own 4096-byte array, so receive buffers are never shared between
    /// them.
    /// </summary>
    public byte[] Buffer = new byte[MaxBuffSize];
  }
}
