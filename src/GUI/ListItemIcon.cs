/// <summary>
/// A store menu item: a label and the tweens that play when the menu appears.
/// </summary>
public class ListItemIcon : ListItem {
    public TweenAlpha tweenAlpha;
    public TweenPosition tweenPosition;
}
