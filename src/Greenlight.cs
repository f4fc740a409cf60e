/*
 * Hides itself for good once the "gl" preference exists. VOTE opens a web page, sets that
 * preference and destroys the object.
 */
using UnityEngine;

public class Greenlight : MonoBehaviour
{
    public Greenlight()
    {
    }
    
    private void Start()
    {
        if (!PlayerPrefs.HasKey("gl"))
            return;
        Object.Destroy(this.gameObject);
    }
    
    private void Update()
    {
    }
    
    public void VOTE()
    {
        Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=197015198");
        PlayerPrefs.SetInt("gl", 1);
        Object.Destroy(this.gameObject);
    }
}
