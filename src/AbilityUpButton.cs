/*
 * Shows details of one upgradeable ability in a shared information panel while the pointer is over
 * this UI element. Start finds the panel's title and body Text objects by name, OnPointerEnter
 * fills them from AbilityNum through two switch lookups, and OnPointerExit puts back the panel's
 * fixed default heading and help text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AbilityUpButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    CharacterAgent Player;

    Text AbilityTitle;
    Text AbilityText;

    public Text Level;
    public Text LevelUp;
    public Text LevelCost;

    /// <summary>
    /// Selects the entry shown on hover; the lookups handle 1 to 8, so this numbering starts one
    /// higher than the 0-based index used by CharacterAgent.Abilities.
    /// </summary>
    public int AbilityNum;

    void Start()
    {
        // These objects must exist in the scene under these exact names when Start runs, before
        // any pointer event uses the Text fields.
        Player = GameObject.Find("Player(Owner)").GetComponent<CharacterAgent>();
        AbilityTitle = GameObject.Find("Information Title").GetComponent<Text>();
        AbilityText = GameObject.Find("Information Level UP").GetComponent<Text>();
    }

    void Update()
    {

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        AbilityTitle.text = AbilityName(AbilityNum);
        AbilityText.text = AbilityContent(AbilityNum);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Restores the default heading and help text, so the panel does not keep showing the last
        // hovered ability.
        AbilityTitle.text = "정보창";
        AbilityText.text = "돈으로 능력을 업그레이드할 수 있습니다. 마우스 커서를 올리면 자세한 정보를 볼 수 있습니다.";
    }

    string AbilityName(int num)
    {
        // A number outside 1 to 8 falls through the switch and returns the literal "NULL";
        // AbilityContent does the same.
        string name = "NULL";
        switch (num)
        {
            case 1:
                name = "보관함 크기";
                break;
            case 2:
                name = "행동 속도";
                break;
            case 3:
                name = "보존 능력";
                break;
            case 4:
                name = "수리 능력";
                break;
            case 5:
                name = "정보 수집력";
                break;
            case 6:
                name = "소통 능력";
                break;
            case 7:
                name = "물품 감정 능력";
                break;
            case 8:
                name = "물품 처분 능력";
                break;
        }
        return name;
    }

    string AbilityContent(int num)
    {
        string content = "NULL";
        switch (num)
        {
            case 1:
                content = "보관함 크기는 가지고 있을 수 있는 물품의 갯수와 같습니다. 보관함 크기보다 많은 물품을 소지하고 있을 수 없습니다.";
                break;
            case 2:
                content = "시간이 걸리는 행동을 할 때 그 행동 속도입니다. 능력이 올라갈 수록 빠르게 행동을 마치고 다른 행동을 할 수 있습니다.";
                break;
            case 3:
                content = "온도나 습도 등으로 인해 물품에 자연적으로 가는 손상을 줄일 수 있는 능력입니다. 능력이 올라갈 수록 손상되는 정도가 줄어듭니다.";
                break;
            case 4:
                content = "물품에 간 손상을 수리해 복구시킬 수 있는 능력입니다. 능력이 올라갈 수록 한번에 많은 부분을 수리할 수 있습니다. 물품이 완전히 수리되었을 경우 더이상 수리되지 않습니다.";
                break;
            case 5:
                content = "소문을 통해 손님들에 대한 정보를 모을 때 얼마나 많은 정보를 가져올 수 있는지를 말합니다. 그 정보는 손님과 거래할 때 유용하게 사용될 것 입니다.";
                break;
            case 6:
                content = "소통 능력은 일종의 손님 응대 능력으로 흥정을 할 수 있는 횟수와 비례합니다. 그리고 손님이 더 만족스럽게 가게를 이용할 수 있도록 합니다.";
                break;
            case 7:
                content = "물품 감정 능력이 높으면 물품을 감정해 예상 가격, 평가 지수 등 물품에 대한 정보를 더 정확하고 많이 알아낼 수 있습니다.";
                break;
            case 8:
                content = "물품 처분 능력이 뛰어나면 경매장에 팔아넘길때 물품을 더 멋있게 포장해 원래 가격보다 더 높은 가격에 판매할 수 있습니다.";
                break;
        }
        return content;
    }
}
