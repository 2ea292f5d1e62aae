namespace MelvaTia.JuicyBlocks.Utils {
  /// <summary>
  /// An item that a Pool tells when it is taken and given back.
  /// </summary>
  public interface IPooledObject {
    void OnSpawned ();
    void OnDespawned ();
  }
}
