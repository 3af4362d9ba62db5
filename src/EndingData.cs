/*
 * Keeps one run's ending statistics in a serializable PlayData object and saves or loads it as
 * UTF-8 JSON in ./Data/EndingData.json through JsonUtility. Start replaces playData with a fresh
 * empty record, so anything loaded or filled in before Start runs is lost. Load swaps in the whole
 * object read from the file.
 */
using System.Text;
using System.IO;
using UnityEngine;

public class EndingData : MonoBehaviour
{
    [System.Serializable]
    public class PlayData{
        public int[] profitData;
        public int first150Day;
        public int first150Percent;
        public int first50Day;
        public int first50Percent;
        
        public int first1ConversationDay;
        public int first2ConversationDay;
        public int first3ConversationDay;
        public int first4ConversationDay;
        
        public int consciousSelectionTime;
        public int unconsciousSelectionTime;
        public float finalMorality;

        /// <summary>
        /// The constructor gives profitData 60 entries, all zero until filled.
        /// </summary>
        public PlayData(){
            profitData = new int[60];
        }
    }

    public PlayData playData;

    // Start is called before the first frame update
    void Start()
    {
        playData = new PlayData();
    }

    public void Save() {
        // FileMode.Create overwrites any existing file, and the true flag writes indented JSON.
        CreateJsonFile("./Data", "EndingData", JsonUtility.ToJson(playData, true));
    }

    public void Load() {
        // The file must already exist, because LoadJsonFile opens it with FileMode.Open, which
        // throws when the file is missing.
        playData = JsonUtility.FromJson<PlayData>(LoadJsonFile("./Data", "EndingData"));
    }

    // 제이슨 파일로 만들어주는 함수(생성경로, 파일이름, 데이터)
    private void CreateJsonFile(string createPath, string fileName, string jsonData)
    {
        FileStream fileStream = new FileStream(string.Format("{0}/{1}.json", createPath, fileName), FileMode.Create);
        // The JSON text is written as UTF-8 bytes, the same encoding LoadJsonFile decodes with.
        byte[] data = System.Text.Encoding.UTF8.GetBytes(jsonData);
        fileStream.Write(data, 0, data.Length);
        fileStream.Close();
    }

    // 저장된 제이슨 파일을 읽어서 저장 함수(불러올경로, 파일이름)
    public string LoadJsonFile(string loadPath, string fileName)
    {
        FileStream fileStream = new FileStream(string.Format("{0}/{1}.json", loadPath, fileName), FileMode.Open);
        byte[] data = new byte[fileStream.Length];
        fileStream.Read(data, 0, data.Length);
        fileStream.Close();
        return System.Text.Encoding.UTF8.GetString(data);
    }
}
