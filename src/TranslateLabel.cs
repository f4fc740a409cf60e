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
            // Restored whenever the language is English, whatever translation was applied. An
            // outside edit replaces it.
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
                 // An outside edit is the new source text; a language change translates the
                 // source text again, not the last translation.
                 if(oldtext!= lab.text) original = lab.text;
                 Translation T =  Engine.instance.LIBRARY.currentlang();
                 if( T != null)
                 {
                         if(T.letter.ContainsKey(original) )
                                  {
                                       lab.text = T.letter[original];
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
