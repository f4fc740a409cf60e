// Stand-in for NGUI's UISprite: a widget with colour and alpha, nothing drawn.
public class UISprite : UIWidget
{
}
