/// <summary>
/// A panel that takes the payload InterfaceManager.ShowScreen hands it when it opens.
/// </summary>
public interface IPayloadReceiver
{
    void ReceivedPayload(object payload);
}
