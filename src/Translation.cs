/*
 * One language table: its name in trans, and letter mapping each source text to its translated
 * text.
 */
using UnityEngine;
using System.Collections.Generic;

#region Translation
public class Translation
{
  public string trans = string.Empty;
  public Dictionary <string, string> letter = new Dictionary<string, string>();
}

#endregion
