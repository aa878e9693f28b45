/// <summary>
/// Contract of one call given an IdentifyTrigger and an enter flag.
/// </summary>
public interface ITriggerIdentifier {
    void Identify(IdentifyTrigger c, bool enter);
}
