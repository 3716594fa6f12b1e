// The fixed texts of the level-up tooltip: "Lv.1 → Lv.2" and the number format of its costs.
public class XmlData
{
    public static XmlData Instance { get; } = new XmlData();
    public TextData XDataText = new TextData();

    public class TextData
    {
        public TechText XbingTech = new TechText();
    }

    public class TechText
    {
        public string lv_in = "Lv.";
        public string lv_to = " → Lv.";
        public string lv_up = "";
        public string Format = "long";
    }
}
