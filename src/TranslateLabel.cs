using UnityEngine;

/// <summary>
/// Translates an NGUI label in place by using its current text as the dictionary key.
/// </summary>
public class TranslateLabel : MonoBehaviour {

	private UILabel lab;
    
	private string lang = string.Empty;
	private string original = string.Empty;
	private string oldtext = string.Empty;

	void Start () {
        lab = this.GetComponent<UILabel>();
        if(lab !=null)
        {
            // Restored whenever the language is English, whatever translation was applied.
            original = lab.text;
         
        }
	}
	
	// Update is called once per frame
	void Update () {


        if (lab !=null) 
        { 
			// oldtext holds the text this script last wrote, so its own change does not trigger
			// another lookup. Only outside edits or a language change do.
			if(oldtext!= lab.text || lang != Engine.instance.LIBRARY.LANGUAGE)
            {
                 Translation T =  Engine.instance.LIBRARY.currentlang();
                 if( T != null)
                 {
                         if(T.letter.ContainsKey(lab.text) )
                                  {
                                       lab.text = T.letter[lab.text];
                                  } 
                       
                 }

                 // ToUpper makes the English check case-insensitive. It runs after the lookup, so
                 // it overrides it.
                 if(Engine.instance.LIBRARY.LANGUAGE.ToUpper() == "ENGLISH")
                 { lab.text = original;}

                 lang = Engine.instance.LIBRARY.LANGUAGE;
                 oldtext = lab.text;
            }
        }


	}
}
