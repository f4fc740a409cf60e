/*
 * Serializable record of one flag and three strings, each string starting empty.
 */
using UnityEngine;

#region
[System.Serializable]
 public class TemplateSkills {
public bool limit = false;
 public string Name = string.Empty;  
  public string Info = string.Empty; 
  public string tech = string.Empty;

}

#endregion
