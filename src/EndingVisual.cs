/*
 * Builds the end-of-game screen from the play record that DataManager reads out of
 * ./Data/PlayData.json. It draws one labelled point per day's profit on a horizontal graph and
 * fills eight summary sentences. Awake does all the building once, with CreateCircle placing each
 * point and its day label. Update then slides the graph and the credit text leftward so the result
 * scrolls past.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingVisual : MonoBehaviour
{
    private RectTransform graphContainer;
    private RectTransform graph;
    private RectTransform text;

    [SerializeField]
    private GameObject circle;
    [SerializeField]
    private GameObject date;
    [SerializeField]
    private GameObject[] message;
    [SerializeField]
    private int width = 120;
    private RectTransform container;

    private DataManager.EndingData endingData;

    private void Awake()
    {
    	container = GameObject.Find("GraphContainer").GetComponent<RectTransform>();
        graph = GameObject.Find("Graph").GetComponent<RectTransform>();
        text = GameObject.Find("Credit Text").GetComponent<RectTransform>();
        endingData = JsonUtility.FromJson<DataManager.EndingData>(FindObjectOfType<DataManager>().LoadJsonFile("./Data", "PlayData"));

        // The width spans from the first point at x 0 to the last at (day-1)*width. With 5 days
        // and width 120 that is 480.
        container.sizeDelta = new Vector2(width * (endingData.day - 1), container.rect.height);

        // This reads profit[0] through profit[day-1], so the profit array needs at least day
        // entries.
        for(int i = 0;i < endingData.day;i++){
            CreateCircle(i, endingData.profit[i]);
        }

        // For messages 0 to 6, a positive infoNum fills in the recorded day or count, with the
        // matching infoStr inserted where the sentence uses one. Zero or below shows the fixed
        // fallback sentence instead.
        if(endingData.infoNum[0] > 0) message[0].GetComponent<Text>().text = "당신이 가장 원가에 비해 저렴하게 물건을 매입한 것은 " + endingData.infoNum[0] + "일에 구매한 " + endingData.infoStr[0] + "입니다.";
        else message[0].GetComponent<Text>().text = "저렴하게 거래한 기록이 없습니다.";

        if(endingData.infoNum[1] > 0) message[1].GetComponent<Text>().text = "당신이 가장 원가에 비해 비싸게 물건을 매입한 것은 " + endingData.infoNum[1] + "일에 구매한 " + endingData.infoStr[1] + "입니다.";
        else message[1].GetComponent<Text>().text = "비싸게 거래한 기록이 없습니다.";

        if(endingData.infoNum[2] > 0) message[2].GetComponent<Text>().text = "당신이 처음으로 " + endingData.infoNum[2] + "일 " + endingData.infoStr[2] + "에게 가격에 대해 거짓말을 했습니다.";
        else message[2].GetComponent<Text>().text = "당신은 손님에게 거짓말을 한 적 없습니다.";

        if(endingData.infoNum[3] > 0) message[3].GetComponent<Text>().text = "당신이 처음으로 " + endingData.infoNum[3] + "일 " + endingData.infoStr[3] + "에게 협박을 해 가격을 낮췄습니다.";
        else message[3].GetComponent<Text>().text = "당신은 손님에게 협박을 한 적 없습니다.";

        if(endingData.infoNum[4] > 0) message[4].GetComponent<Text>().text = "당신이 처음으로 " + endingData.infoNum[4] + "일 " + endingData.infoStr[4] + "에게 솔직하게 물건에 대해 설명해주었습니다.";
        else message[4].GetComponent<Text>().text = "당신은 손님에게 솔직하게 물건에 대해 설명해준 적 없습니다.";

        if(endingData.infoNum[5] > 0) message[5].GetComponent<Text>().text = "당신은 " +  endingData.infoNum[5] + "회의 양심적인 선택을 했습니다.";
        else message[5].GetComponent<Text>().text = "당신은 양심적인 선택을 한 적 없습니다.";

        if(endingData.infoNum[6] > 0) message[6].GetComponent<Text>().text = "당신은 " +  endingData.infoNum[6] + "회의 비양심적인 선택을 했습니다.";
        else message[6].GetComponent<Text>().text = "당신은 비양심적인 선택을 한 적 없습니다.";

        // Unlike the others, message 7 picks between two fixed sentences by whether infoNum[7] is
        // exactly 1.
        if(endingData.infoNum[7] == 1)  message[7].GetComponent<Text>().text = "그 결과 세상은 더욱 선해졌습니다.";
        else  message[7].GetComponent<Text>().text = "그 결과 세상은 더욱 악해졌습니다.";
    }

    void Update(){
        // Moves 50 units per second, scaled by frame time, so the speed does not depend on frame
        // rate.
        graph.anchoredPosition = new Vector2(graph.anchoredPosition.x - 50 * Time.deltaTime, graph.anchoredPosition.y);
        text.anchoredPosition = new Vector2(text.anchoredPosition.x - 50 * Time.deltaTime, text.anchoredPosition.y);
    }

    /// <summary>
    /// The point and its date label are both parented to GraphContainer, so they scroll with the
    /// graph.
    /// </summary>
    void CreateCircle(int num, int value){
    	GameObject vertex = Instantiate(circle, GameObject.Find("GraphContainer").transform);
    	GameObject date_in = Instantiate(date, GameObject.Find("GraphContainer").transform);
    	// Height is profit divided by 400 using integer division. 10,000 gives 25, and anything
    	// from -399 to 399 gives 0.
    	vertex.GetComponent<RectTransform>().anchoredPosition = new Vector2(num*width, value/400);
    	date_in.GetComponent<RectTransform>().anchoredPosition = new Vector2(num*width, -20);
    	date_in.GetComponent<Text>().text = (num+1).ToString() + "일";
        // The #,### format prints nothing for zero, so zero gets an explicit "0". A value of
        // 1234567 prints as 1,234,567.
        if(value == 0) vertex.GetComponentInChildren<Text>().text = "0";
    	else vertex.GetComponentInChildren<Text>().text = string.Format("{0:#,###}",value);
    }
}
