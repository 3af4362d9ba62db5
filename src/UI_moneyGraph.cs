/*
 * Each frame, sizes a bar to the offer price and moves min and max marker lines to the appraisal
 * bounds. It also writes the three values as text. The bar and the lines share one 0 to 10000
 * scale.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UI_moneyGraph : MonoBehaviour
{
    public GameObject min;
    public GameObject max;
    private float originalLine = 3.78f;
    private float originalSize;

    public Text minText;
    public Text maxText;

    [HideInInspector] public int appraise_min;
    [HideInInspector] public int appraise_max = 10000;

    public bool guestExpect;

    public int offerPrice;
    [SerializeField] Text offerText;

    // Start is called before the first frame update
    void Start()
    {
        // This starting height is the height the bar has at an offer of 10000.
        originalSize = GetComponent<RectTransform>().rect.height;
    }

    // Update is called once per frame
    void Update()
    {
        // For example, a 200-high bar with offerPrice 2500 is resized to 200 * 2500 / 10000 = 50.
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, originalSize * offerPrice / 10000);

        min.GetComponent<RectTransform>().anchoredPosition = new Vector2(min.GetComponent<RectTransform>().anchoredPosition.x, GetLinePos(appraise_min));
        max.GetComponent<RectTransform>().anchoredPosition = new Vector2(max.GetComponent<RectTransform>().anchoredPosition.x, GetLinePos(appraise_max));

        // The format groups thousands, so 12345 shows as "12,345".
        minText.text = string.Format("{0:#,##0}", appraise_min) + System.Environment.NewLine + "최소";
        maxText.text = "최대" + System.Environment.NewLine + string.Format("{0:#,##0}", appraise_max);

        offerText.text = offerPrice.ToString();
    }

    float GetLinePos(int money)
    {
        // Linear map centred on 5000: 5000 gives 0, 10000 gives 3.78 and 0 gives -3.78.
        return (money - 5000) * originalLine / 5000;
    }
}
