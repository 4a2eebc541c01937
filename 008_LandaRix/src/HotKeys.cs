using System;
using System.Collections.Generic;         // need this to add a List of stuff.
using System.Windows.Forms;

namespace LandaRix
{
  /// <summary>
  /// Creates an array of keys that will be shared by all the DLLs and executable. 
  /// Update these keys to increase the security of the system.
  /// </summary>
  public class HotKeys
  {
    List<String> hotKeys;  // contains all the keys, this is like a list of bytes.

    public HotKeys()
    {
      hotKeys = new List<string>();
    }

    /// <summary>
    /// Keeps the caller's list object itself. Later changes made through either reference are seen
    /// by both.
    /// </summary>
    public HotKeys(List<String> keys)
    {
      hotKeys = keys;
    }

    /// <summary>
    /// Returns the held list, not a copy, so callers can change the shared keys.
    /// </summary>
    public List<String> ToList()
    {
      return hotKeys;
    }
  }
}
