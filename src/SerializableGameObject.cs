using System.Collections;

/// <summary>
/// An object whose state the GameStateManager saves as one line and gives back to Deserialize.
/// </summary>
public interface SerializableGameObject
{
  Hashtable Serialize ();
  void Deserialize (Hashtable Props);
}
