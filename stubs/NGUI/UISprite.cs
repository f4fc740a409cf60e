// Stand-in for NGUI's UISprite: a widget that names the atlas sprite it shows; nothing is drawn.
public class UISprite : UIWidget
{
    public string spriteName;
}
