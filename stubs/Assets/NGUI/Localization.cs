// Stand-in of NGUI (add-on): Localization, with no dictionary loaded, so a key stands for its own text.
public static class Localization {
    public static string language = "English";

    public static string Get(string key) { return key; }
}
