/*
 * Deserializes a payload into TResponse and passes it to the bound DispatchFunctor. A result is
 * dropped if the cast fails, if it is not a Response and IsNotify is false, or if its runtime type
 * is a subclass of TResponse rather than TResponse itself.
 */
using Assets.Scripts.Network.Tcp.Serialize;
using Norsatix.Services.Protocol;

namespace Assets.Scripts.Network.Tcp.Socket
{
    public class SocketCallbackBinder<TResponse> : ISocketCallbackBinder where TResponse : class
    {
        public CurrentDispatchFunctor DispatchFunctor;

        public bool IsNotify;

        public delegate void CurrentDispatchFunctor(TResponse responseObject);

        public SocketCallbackBinder()
        {
        }

        public void Dispatch(ref ISerializer serializer, byte[] payload)
        {
            TResponse responseObject = serializer.Deserialize(payload, typeof(TResponse)) as TResponse;
            if (responseObject == null)
            {
                return;
            }
            if (IsNotify)
            {
            }
            else
            {
                if (!(responseObject is Response))
                {
                    return;
                }
            }
            if (responseObject.GetType() != typeof(TResponse))
            {
                return;
            }
            // DispatchFunctor is not null-checked here, so it must be assigned before Dispatch is
            // called.
            this.DispatchFunctor(responseObject);
        }
    }
}
