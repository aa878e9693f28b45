// Stand-in of NGUI (add-on): UILabel, a text widget holding its text.
public class UILabel : UIWidget {
    public string text = "";
}
