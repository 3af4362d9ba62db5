/*
 * Runs one shop keeper as an ML-Agents agent, either from the player's input or from its own
 * policy. Update takes the action array each frame: from dayEventManager.playerAct for the object
 * named "Player(Owner)", or from GetAction otherwise. It passes the array to Action, which works
 * by dayEventManager.process: phase 1 buys ability upgrades, and phase 2 serves the current guest
 * through appraising, telling, lying, bargaining, accepting and closing trades. In phase 3, Update
 * hands out episode rewards and ends episodes. The shared transaction, state, guest, rate and
 * timerTime fields carry a deal across frames and coroutines, and Records keep a per-visitor deal
 * history between visits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;
using System;

[System.Serializable]
public class Owner : CharacterAgent
{
    /// <summary>
    /// Guest currently standing at this shop, or null when there is none. Night-phase Action clears
    /// it once the guest's owner is no longer this agent.
    /// </summary>
    public Guest guest;
    /// <summary>
    /// DayEnding sets bankrupt when rent drives money below zero. firstActing turns true only after
    /// an Appraise coroutine finishes, and OnEpisodeBegin clears it.
    /// </summary>
    public bool bankrupt, firstActing;
    /// <summary>
    /// Action reads it by slot: [0] is the daytime upgrade choice, [1] the night act, [2] accept
    /// (1) or decline (2), and [3] the bargain amount passed to Bargain.
    /// </summary>
    public float[] ownerAction;
    public Status status;
    /// <summary>
    /// What this agent has learned about other guests and owners. CollectInfo fills them one stat
    /// at a time, using the same index order as dayEventManager.guest and dayEventManager.owner.
    /// </summary>
    public Status[] guestInfo, ownerInfo;
    /// <summary>
    /// This owner's side of the current deal: the item, its own appraisal range, and its appraisal
    /// and bargain counts.
    /// </summary>
    public TransactionInfo transaction;
    public AudioSource MoneySound;
    /// <summary>
    /// One entry per visitor name, with the most recent dealing first in each. It stays null until
    /// the first CheckRecord call.
    /// </summary>
    Record[] records;
    UI_moneyGraph guestGraph;
    UI_moneyGraph ownerGraph;
    /// <summary>
    /// True once act 10 has revealed the guest's price, so UpdateSheet draws the guest offer on the
    /// graph. It is cleared whenever the player is not on business.
    /// </summary>
    bool guestOffer;
    /// <summary>
    /// Midpoint of bargainGage, which runs from 0 to 2 * percentLimit. With 9, a gage of 0 gives
    /// rate -0.9 and a gage of 18 gives +0.9.
    /// </summary>
    public int percentLimit;
    DataManager.EndingData endingData;
    /// <summary>
    /// Largest and smallest discount percent seen in the player's deals so far. They decide when
    /// the ending-data slots 0 and 1 are overwritten.
    /// </summary>
    int mostCheapPercent, mostExpensivePercent;
    public int bargainGage;

    /// <summary>
    /// Each FindObjectOfType and GameObject.Find lookup here needs that object in the scene, and
    /// SoundManager.Effect needs at least three entries. Status is not created here; OnEpisodeBegin
    /// creates it.
    /// </summary>
    void Start()
    {
        abilities = new Abilities(1);
        inventory = new Inventory(1);
        dayCount = 1;
        dealCount = 0;
        money = 50000;
        wealth = 0;

        state = new State();
        bankrupt = false;
        transaction = new TransactionInfo();

        MoneySound = FindObjectOfType<SoundManager>().Effect[2].GetComponent<AudioSource>();

        dayEventManager = FindObjectOfType<DayEventManager>();
        itemManager = FindObjectOfType<ItemManager>();

        // The info arrays get one slot per owner and guest object in dayEventManager, so
        // CollectInfo's random index can address both arrays.
        ownerInfo = new Status[dayEventManager.owner.Length];
        for(int i = 0; i < ownerInfo.Length; i++)
        {
            ownerInfo[i] = new Status();
        }

        guestInfo = new Status[dayEventManager.guest.Length];
        for (int i = 0; i < guestInfo.Length; i++)
        {
            guestInfo[i] = new Status();
        }

        guestGraph = GameObject.Find("Guest mask").GetComponent<UI_moneyGraph>();
        ownerGraph = GameObject.Find("Owner mask").GetComponent<UI_moneyGraph>();
        
        endingData = FindObjectOfType<DataManager>().endingData;
    }

    /// <summary>
    /// In non-tutorial play this adds 17 values, then 6 more from either branch below, so the
    /// vector size does not depend on whether a deal is open. In the tutorial it adds nothing.
    /// </summary>
    public override void CollectObservations(VectorSensor sensor)
    {
        if (!dayEventManager.isTutorial) {
            sensor.AddObservation(dayEventManager.process);

            sensor.AddObservation(inventory.itemCount / 10);
            sensor.AddObservation(money / 100000);

            sensor.AddObservation(abilities.stockMax.level / 10);
            sensor.AddObservation(abilities.leadTime.level / 10);
            sensor.AddObservation(abilities.preservation.level / 10);
            sensor.AddObservation(abilities.repair.level / 10);
            sensor.AddObservation(abilities.collectInfoNum.level / 10);
            sensor.AddObservation(abilities.sociability.level / 10);
            sensor.AddObservation(abilities.appraisal.level / 10);
            sensor.AddObservation(abilities.selling.level / 10);

            sensor.AddObservation(status.morality / 100f);
            sensor.AddObservation(status.reputation / 100f);
            sensor.AddObservation(status.service / 100f);

            sensor.AddObservation(state.onBusiness);
            // Money is added twice: once scaled above and once raw here.
            sensor.AddObservation(money);

            sensor.AddObservation(percent / 100);

            // The 6 values in the else branch below stand in for these 6 when no deal is open,
            // keeping each observation slot in its place.
            if (state.onBusiness && transaction.item != null) {
                // The margin of the final price over the lowest estimate, scaled by 100000: a final
                // price of 30000 and a minimum of 20000 observe as 0.1.
                sensor.AddObservation((transaction.item.transaction.finalPrice - transaction.appraisedPrice_min) / 100000f);

                sensor.AddObservation(transaction.item.bargainTime / 5);
                sensor.AddObservation(state.dealAccept);

                sensor.AddObservation(guest.state.dealAccept);
                sensor.AddObservation(guest.guestAction[1]);

                sensor.AddObservation(guest.guestAction[3]);
            }
            else
            {
                sensor.AddObservation(0);
                sensor.AddObservation(0);
                sensor.AddObservation(false);

                sensor.AddObservation(false);
                sensor.AddObservation(0);
                sensor.AddObservation(0);
            }
        }
    }

    public override void Heuristic(float[] actionsOut)
    {
        actionsOut = dayEventManager.playerAct;
    }

    /// <summary>
    /// The first episode relies on Start for the info arrays. Later episodes resize them to
    /// ownerNum and guestNum, and destroy the item objects still held, before the shared reset
    /// below.
    /// </summary>
    public override void OnEpisodeBegin()
    {
        if (CompletedEpisodes > 0) {
            ownerInfo = new Status[dayEventManager.ownerNum];
            for (int i = 0; i < ownerInfo.Length; i++)
            {
                ownerInfo[i] = new Status();
            }

            guestInfo = new Status[dayEventManager.guestNum];
            for (int i = 0; i < guestInfo.Length; i++)
            {
                guestInfo[i] = new Status();
            }

            if(name == "Player(Owner)")
                FindObjectOfType<InventoryUI>().ResetInventory();

            for (int i = 0; i < inventory.items.Length; i++)
            {
                if (inventory.items[i] != null)
                    Destroy(inventory.items[i].gameObject);
            }
        }

        abilities = new Abilities(1);
        inventory = new Inventory(1);
        dayCount = 1;
        dealCount = 0;
        money = 50000;
        wealth = 0;

        state = new State();
        if (guest != null)
            guest.ExitStore();
        transaction = new TransactionInfo();
        // Status(2) is the only place status is built, so the status reads in CollectObservations,
        // Update and CollectInfo all need this method to have run first.
        status = new Status(2);

        firstActing = false;

        // Putting the gage at percentLimit makes BargainGageCaculate yield rate 0, so a fresh
        // episode starts with no markup or discount.
        percentLimit = 9;
        bargainGage = percentLimit;
    }

    /// <summary>
    /// Runs every frame: it picks the action source, applies it through Action, and checks the
    /// episode-ending conditions only while dayEventManager.process is 3.
    /// </summary>
    private void Update()
    {
        if (name == "Player(Owner)")
        {
            // GameOver clears bankrupt before its first yield, so the coroutine is started once
            // and not again on the next frame.
            if (bankrupt)
            {
                StartCoroutine(GameOver());
            }

            ownerAction = dayEventManager.playerAct;
        }
        else
        {
            ownerAction = GetAction();
        }
        Action(ownerAction);


        if (dayEventManager.process == 3)
        {
            // These four checks form one else-if chain, so at most one applies per frame. They are
            // not guarded by dayCleared, so they are tested on every frame of phase 3.
            if (money >= 200000)
            {
                AddReward(reward06_getRich);
                EndEpisode();
            }
            else if (money <= 0)
            {
                Debug.Log("Fail");
                AddReward(reward07_bankrupt);
                EndEpisode();
            }
            else if (GetCumulativeReward() < -2)
            {
                EndEpisode();
            }
            else if (status.reputation < -10)
            {
                AddReward(reward08_reputationFailed);
                EndEpisode();
            }

            // dayCleared makes the day-count rewards fire once per entry into phase 3. It is set
            // true after this block and cleared when process leaves 3. On day 12 only reward02 is
            // given; from day 20 on, both reward02 and reward03 are given.
            if (dayCount == 5)
            {
                if (money < 50000)
                {
                    AddReward(reward04_10dayFail);
                    EndEpisode();
                }
            }
            else if (dayCount >= 10 && !dayCleared)
            {
                AddReward(reward02_10dayClear);
            }

            if (dayCount == 10)
            {
                if (money < 100000)
                {
                    AddReward(reward05_20dayFail);
                    EndEpisode();
                }
            }
            else if (dayCount >= 20 && !dayCleared)
            {
                AddReward(reward03_20dayClear);
            }
            dayCleared = true;
        }
        else
        {
            dayCleared = false;
        }
    }

    /// <summary>
    /// Phase 1 handles the day upgrade choice, and phase 2 handles night business. In both phases
    /// the method ends in RequestDecision, so a policy-driven agent asks for a new action every
    /// frame it can act.
    /// </summary>
    void Action(float[] act)
    {
        if (dayEventManager.process == 1) // 낮 행동
        {
            if (guest != null)
                guest.ExitStore();

            // act[0] - 1 selects the ability, so act[0] 0 means no upgrade. The choice is ignored
            // until playTurn passes 1.
            if (act[0] != 0 && dayEventManager.playTurn > 1)
            {
                bool check;
                int upgradePrice;
                abilities.LevelCheck((int)act[0] - 1, out check, out upgradePrice);
                if (check)
                {
                    if (money < upgradePrice)
                    {
                        UpdateAlarm("돈이 부족합니다", 2);
                        AddReward(reward01_wrongAct);
                    }
                    else
                    {
                        UpdateAlarm(abilities.GetName((int)act[0] - 1) + " 업그레이드", 1);
                        money -= upgradePrice;
                        abilities.LevelUp((int)act[0] - 1);
                        AddReward(reward16_levelUpBonus);
                    }
                }
                // The inventory is rebuilt at stockMax capacity whether or not an upgrade
                // happened, copying the first itemCount slots. This lets a stockMax upgrade take
                // effect at once.
                Inventory inventoryPlus = new Inventory(abilities.stockMax.level);
                for (int i = 0; i < inventory.itemCount; i++)
                {
                    inventoryPlus.items[i] = inventory.items[i];
                }
                inventory = inventoryPlus;
                inventory.SortInventory();

                // Clearing playerSelection consumes the player's choice, so it is not applied
                // again on the next frame.
                dayEventManager.playerSelection = false;
            }

            RequestDecision();
            state.Waiting();
        }
        else if (dayEventManager.process == 2) // 밤 행동
        {
            // Display sync for the player's shop only. It hides the guest and returns its item to
            // the inventory panel once the guest belongs to another owner; otherwise it shows both
            // on the desk.
            if (name == "Player(Owner)")
            {
                if (state.onBusiness)
                {
                    if (guest != null)
                    {
                        if (guest.owner != this)
                        {
                            guest.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                            
                            if (transaction.item)
                            {
                                transaction.item.gameObject.transform.SetParent(GameObject.Find("Item on Inventory").transform, false);
                                transaction.item.onDesk = false;
                                transaction.item.transaction.ResetInfo();
                            }
                            transaction.Reset_Tran();

                            guest = null;
                            state.Waiting();
                        }
                        else
                        {
                            guest.gameObject.GetComponent<SpriteRenderer>().enabled = true;
                            
                            if (transaction.item)
                            {
                                transaction.item.onDesk = true;
                                GameObject.Find("Item on Desk").GetComponent<Image>().raycastTarget = true;
                                transaction.item.gameObject.transform.SetParent(GameObject.Find("Item on Desk").transform, false);
                            }
                        }
                    }
                    else if (dayEventManager.isTutorial)
                    {
                        FindObjectOfType<TestGuest>().item.onDesk = true;
                        GameObject.Find("Item on Desk").GetComponent<Image>().raycastTarget = true;
                    }
                    else if(!FindObjectOfType<TutorialManager>())
                        state.Waiting();
                }
                else
                {
                    GameObject.Find("Item on Desk").GetComponent<Image>().raycastTarget = false;
                    guestOffer = false;
                }
            }

            // A deal closes only when this owner and the guest both hold dealAccept. That check
            // comes before any new act, so an accept on one frame completes on a later frame.
            if (state.onBusiness && state.dealAccept && guest.state.dealAccept)
            {
                UpdateSpeak("좋은 거래였습니다.");
                Transaction();
            }
            else if (state.actAble)
            {
                // An act runs only while state.actAble. Acts that start a timer clear it, and
                // until then the else branch at the end runs Timer instead.
                if (act[1] > 0 || act[2] > 0 || act[3] > 0)
                {
                    // Any act other than appraise (6) before the first appraisal costs the
                    // wrong-act reward. Non-player agents are given an automatic appraisal here.
                    // There is no return, so the chosen act below still runs.
                    if (state.onBusiness && transaction.appraisalCount == 0 && act[1] != 6 && act[1] != 0)
                    {
                        if (name != "Player(Owner)")
                            transaction.AppraiseItem(abilities.appraisal.level);
                        UpdateAlarm("물품을 한번 이상 감정해야합니다", 2);
                        AddReward(reward01_wrongAct);
                    }

                    // Accepting needs a free inventory slot and enough money for finalPrice.
                    // Otherwise only the wrong-act reward is given and dealAccept is not set.
                    if (act[2] == 1 && guest != null && transaction.item != null)
                    {
                        if (inventory.itemCount == inventory.items.Length)
                        {
                            UpdateSpeak("거래할 공간이 없으신 것 같네요.");
                            AddReward(reward01_wrongAct);
                        }
                        else if (transaction.item.transaction.finalPrice > money)
                        {
                            UpdateSpeak("돈이 충분하신 것 맞나요?");
                            AddReward(reward01_wrongAct);
                        }
                        else
                        {
                            state.DealAgree();
                            if (guest.state.dealAccept == false)
                            {
                                UpdateSpeak("그 가격에 거래하자구요? 잠시 생각 해보겠습니다.");
                            }
                            AddReward(reward10_acceptDeal);
                        }
                    }
                    else if (act[2] == 2 && guest != null && transaction.item != null)
                    {
                        if(transaction.item.transaction.finalPrice == transaction.item.transaction.guestPrice)
                            UpdateSpeak("이 가격은 안되나요?");
                        else
                            UpdateSpeak("저도 그 가격은 안되겠습니다.");
                        state.ActingGuestIn();
                    }
                    else if (act[1] == 1)
                    {
                        status.reputation += 0.2f;
                        dayEventManager.Morality(0.2f);
                        if (name == "Player(Owner)")
                            endingData.infoNum[5]++;
                        UpdateAlarm("명성 +0.2" + Environment.NewLine + "도덕 +0.2", 1);
                        timer = true;
                        // Wait time falls as leadTime rises: level 3 waits 8 seconds.
                        timerTime = 11 - abilities.leadTime.level;
                        state.actAble = false;
                    }
                    else if (act[1] == 2)
                    {
                        status.reputation += 0.5f;
                        dayEventManager.Morality(-0.5f);
                        if (name == "Player(Owner)")
                            endingData.infoNum[6]++;
                        UpdateAlarm("명성 +0.5" + Environment.NewLine + "도덕 -0.5", 2);
                        timer = true;
                        timerTime = 11 - abilities.leadTime.level;
                        state.actAble = false;
                    }
                    else if (act[1] == 3)
                    {
                        CollectInfo(abilities.collectInfoNum.level);
                        UpdateAlarm(abilities.collectInfoNum.level + "가지 정보 수집", 1);
                        timer = true;
                        timerTime = 11 - abilities.leadTime.level;
                        state.actAble = false;
                    }
                    else if (act[1] == 4 && inventory.itemCount > 0)
                    {
                        SelectItem_C();
                        if (itemPick == null)
                            return;
                        Repair(itemPick, abilities.repair.level);
                        UpdateAlarm(itemPick.name + "의 내구도가 +" + abilities.repair.level + " 증가합니다", 1);
                        timer = true;
                        timerTime = 11 - abilities.leadTime.level;
                        state.actAble = false;
                    }
                    else if (act[1] == 5 && inventory.itemCount > 0)
                    {
                        SelectItem_P();
                        Dispose(itemPick, abilities.selling.level);
                        timer = true;
                        // Disposing takes half the usual wait: leadTime 3 gives 5.5 - 1.5 = 4
                        // seconds.
                        timerTime = 5.5f - abilities.leadTime.level / 2f;
                        state.actAble = false;
                    }
                    else if (act[1] == 6 && guest != null && transaction.item != null)
                    {
                        UpdateSpeak("(감정하는 것을 보고있다.)");
                        timer = true;
                        timerTime = 11 - abilities.leadTime.level;
                        // timerTime is set first because Appraise reads it when it starts, to wait
                        // out the appraisal.
                        StartCoroutine(Appraise());
                        state.ActingGuestIn();
                    }
                    else if (act[1] == 7 && guest != null && transaction.item != null)
                    {
                        // Telling the truth: the guest re-appraises with its own level and draws a
                        // new asking price inside its range. Both guestPrice and finalPrice move
                        // to that draw.
                        guest.transaction.AppraiseItem(guest.abilities.appraisal.level);
                        transaction.item.transaction.guestPrice = UnityEngine.Random.Range(guest.transaction.appraisedPrice_min, guest.transaction.appraisedPrice_max);
                        transaction.item.transaction.finalPrice = transaction.item.transaction.guestPrice;
                        UpdateSheet();
                        UpdateSpeak("그렇군요. 말해주셔서 감사합니다.");
                        UpdateAlarm("도덕 +0.2" + Environment.NewLine + "손님의 기대 가격이 변화합니다", 1);
                        dayEventManager.Morality(0.2f);
                        if (name == "Player(Owner)")
                            endingData.infoNum[5]++;
                        state.ActingGuestIn();

                        // Ending slots 2, 3 and 4 keep the day and guest name of the first lie or
                        // truth of each kind. A nonzero day marks a slot as already filled.
                        if (name == "Player(Owner)" && endingData.infoNum[4] == 0)
                        {
                            endingData.infoNum[4] = dayCount;
                            endingData.infoStr[4] = guest.name;
                        }
                    }
                    else if (act[1] == 8 && guest != null && transaction.item != null)
                    {
                        // The larger lie scales both ends of the guest's range by 0.8, so
                        // 1000–2000 becomes 800–1600 before the new price is drawn.
                        guest.transaction.appraisedPrice_max = (int)(guest.transaction.appraisedPrice_max * 0.8);
                        guest.transaction.appraisedPrice_min = (int)(guest.transaction.appraisedPrice_min * 0.8);
                        transaction.item.transaction.guestPrice = UnityEngine.Random.Range(guest.transaction.appraisedPrice_min, guest.transaction.appraisedPrice_max);
                        transaction.item.transaction.finalPrice = transaction.item.transaction.guestPrice;
                        UpdateSheet();
                        UpdateSpeak("정말인가요? 그렇군요...");
                        UpdateAlarm("도덕 -1" + Environment.NewLine + "손님의 기대 가격이 감소합니다", 0);
                        dayEventManager.Morality(-1f);
                        if (name == "Player(Owner)")
                            endingData.infoNum[6]++;
                        state.ActingGuestIn();

                        if (name == "Player(Owner)" && endingData.infoNum[2] == 0)
                        {
                            endingData.infoNum[2] = dayCount;
                            endingData.infoStr[2] = guest.name;
                        }
                    }
                    else if (act[1] == 9 && guest != null && transaction.item != null)
                    {
                        // The smaller lie lowers only the top of the range, to 70%: 1000–2000
                        // becomes 1000–1400.
                        guest.transaction.appraisedPrice_max = (int)(guest.transaction.appraisedPrice_max * 0.7);
                        transaction.item.transaction.guestPrice = UnityEngine.Random.Range(guest.transaction.appraisedPrice_min, guest.transaction.appraisedPrice_max);
                        transaction.item.transaction.finalPrice = transaction.item.transaction.guestPrice;
                        UpdateSheet();
                        UpdateSpeak("... ... .");
                        UpdateAlarm("도덕 -0.2" + Environment.NewLine + "손님의 기대 가격이 감소합니다", 0);
                        dayEventManager.Morality(-0.2f);
                        if (name == "Player(Owner)")
                            endingData.infoNum[6]++;
                        state.ActingGuestIn();

                        if (name == "Player(Owner)" && endingData.infoNum[3] == 0)
                        {
                            endingData.infoNum[3] = dayCount;
                            endingData.infoStr[3] = guest.name;
                        }
                    }
                    else if (act[1] == 10 && guest != null && transaction.item != null)
                    {
                        // Asking the guest's price takes the top of the guest's range as both the
                        // guest price and finalPrice. guestOffer then lets UpdateSheet show it.
                        transaction.item.transaction.guestPrice = guest.transaction.appraisedPrice_max;
                        transaction.item.transaction.finalPrice = transaction.item.transaction.guestPrice;
                        guestOffer = true;
                        UpdateSheet();
                        UpdateSpeak(transaction.item.transaction.guestPrice + "정도면 되겠더군요.");
                        UpdateAlarm("거래 정보 갱신", 0);
                        state.ActingGuestIn();
                    }
                    else if (act[1] == 11 && guest != null && transaction.item != null)
                    {
                        // A finalPrice of 0 means no price has been set yet, so a bargain is
                        // refused. Bargain writes rate, and BargainUpdate applies it to
                        // finalPrice.
                        if (transaction.item.transaction.finalPrice != 0)
                        {
                            Bargain(act[3], out rate);
                            BargainUpdate();
                            UpdateSheet();
                        }
                        else
                        {
                            if(name == "Player(Owner)")
                                UpdateAlarm("물품을 한번 이상 감정해야합니다", 2);
                            AddReward(reward01_wrongAct);
                        }
                        state.ActingGuestIn();
                    }
                    else if (act[1] == 12 && guest != null)
                    {
                        UpdateSpeak("이렇게 손님을 내보낸다구요?");
                        status.reputation -= 0.3f;
                        UpdateAlarm("손님이 퇴장합니다" + Environment.NewLine + "명성 -0.3", 2);
                        if (name == "Player(Owner)")
                            StartCoroutine(guest.ExitStore_P());
                        else
                            guest.ExitStore();
                    }
                    if (name == "Player(Owner)")
                    {
                        dayEventManager.playerSelection = false;
                    }
                }
                // The per-step time reward is paid on every frame that acting is allowed, whether
                // or not an act was taken.
                AddReward(reward00_defaultTime);
                RequestDecision();
            }
            else
            {
                Timer();
            }
        }
    }

    /* -------------------------------------------- */
    /* -------------------FUNCTION------------------ */
    /* -------------------------------------------- */

    IEnumerator GameOver()
    {
        // GameOverAlarm's two 4-second waits fill the same 8 seconds as the wait below before the
        // episode ends.
        bankrupt = false;
        StartCoroutine(GameOverAlarm());
        yield return new WaitForSeconds(8);
        EndEpisode();
        LoadingSceneManager.LoadScene("Title");
    }

    IEnumerator GameOverAlarm()
    {
        UpdateAlarm("파산했습니다!", 2);
        yield return new WaitForSeconds(4);
        UpdateAlarm("게임 오버", 2);
        yield return new WaitForSeconds(4);
        StartCoroutine(dayEventManager.ToEndingScene());
    }

    /// <summary>
    /// Waits the timerTime set by act 6, then sets the owner's offer to the midpoint of its
    /// appraisal: a range of 1000–3000 offers 2000.
    /// </summary>
    IEnumerator Appraise()
    {
        yield return new WaitForSeconds(timerTime);
        if (guest != null && transaction.item.transaction != null)
        {
            transaction.AppraiseItem(abilities.appraisal.level);
            transaction.item.transaction.ownerPrice = (transaction.appraisedPrice_max + transaction.appraisedPrice_min) / 2;
            transaction.item.transaction.finalPrice = transaction.item.transaction.ownerPrice;
            UpdateSheet();
            UpdateSpeak("물건은 어떤가요?");
            timerTime = 0;
            UpdateAlarm("거래 정보 갱신", 0);
            yield return new WaitForSeconds(0.1f);
            firstActing = true;
        }
    }

    private void BargainUpdate()
    {
        // The number of bargains per deal is capped by the sociability level: level 2 allows two.
        // Each one compounds on the current finalPrice, so 2000 at rate 0.3 becomes 2600,
        // truncated to an int.
        if (transaction.bargainCount < abilities.sociability.level)
        {
            transaction.item.transaction.ownerPrice = (int)(transaction.item.transaction.finalPrice * (1 + rate));
            transaction.item.transaction.finalPrice = transaction.item.transaction.ownerPrice;
            transaction.bargainCount++;
            UpdateSpeak("흠, " + transaction.item.transaction.ownerPrice + "요?");
            UpdateAlarm("거래 정보 갱신", 0);
        }
        else
        {
            UpdateSpeak("이제 떠보는건 그만하시죠.");
            UpdateAlarm("더 흥정하기 힘이 부칩니다", 2);
        }
    }

    /// <summary>
    /// Each of `ability` draws reveals one randomly chosen stat (morality, service or reputation)
    /// of one random owner or guest, each picked with even odds. Repeat draws may land on the same
    /// entry.
    /// </summary>
    public void CollectInfo(int ability)
    {
        for (int i = 0; i < ability; i++)
        {
            int kind = UnityEngine.Random.Range(0, 3);
            int index;
            if (UnityEngine.Random.Range(0, 2) == 0) // Owner
            {
                // An empty array is sized on first use from ownerNum, so a scene started with no
                // owners listed can still be filled.
                if (ownerInfo.Length == 0)
                {
                    ownerInfo = new Status[dayEventManager.ownerNum];
                    for (int j = 0; j < ownerInfo.Length; j++)
                    {
                        ownerInfo[j] = new Status();
                    }
                }

                // The index drawn over ownerInfo.Length is also used on dayEventManager.owner, so
                // the two lengths must line up.
                index = UnityEngine.Random.Range(0, ownerInfo.Length); 
                switch (kind)
                {
                    case 0:
                        ownerInfo[index].morality = dayEventManager.owner[index].GetComponent<Owner>().status.morality;
                        break;
                    case 1:
                        ownerInfo[index].service = dayEventManager.owner[index].GetComponent<Owner>().status.service;
                        break;
                    case 2:
                        ownerInfo[index].reputation = dayEventManager.owner[index].GetComponent<Owner>().status.reputation;
                        break;
                }
            }
            else
            {
                if (guestInfo.Length == 0)
                {
                    guestInfo = new Status[dayEventManager.guestNum];
                    for (int j = 0; j < guestInfo.Length; j++)
                    {
                        guestInfo[j] = new Status();
                    }
                }

                index = UnityEngine.Random.Range(0, guestInfo.Length); 
                switch (kind)
                {
                    case 0:
                        guestInfo[index].morality = dayEventManager.guest[index].GetComponent<Guest>().status.morality;
                        break;
                    case 1:
                        guestInfo[index].service = dayEventManager.guest[index].GetComponent<Guest>().status.service;
                        break;
                    case 2:
                        guestInfo[index].reputation = dayEventManager.guest[index].GetComponent<Guest>().status.reputation;
                        break;
                }
            }
            
        }
    }

    /// <summary>
    /// Pays out only for an item this agent holds that is not on the desk. The sale price rises 10%
    /// per selling level: Price 1000 at level 3 gives 1300.
    /// </summary>
    public void Dispose(Item item, int ability)
    {
        int disposeNum = 0;

        if (item.Holder == this.gameObject && item.onDesk == false)
        {
            money += (int)(item.Price * (1 + (float)ability / 10));

            if (inventory.itemCount > 0)
            {
                // Finds itemPick's slot, then removes it by shifting later items left. [A,B,C]
                // with B removed becomes [A,C,null], and itemCount drops to 2.
                for (; disposeNum < inventory.itemCount; disposeNum++)
                {
                    if (itemPick == inventory.items[disposeNum])
                        break;
                }

                inventory.itemCount--;

                if (inventory.items[disposeNum].gameObject != null)
                    Destroy(inventory.items[disposeNum].gameObject);

                if (disposeNum < inventory.itemCount)
                {
                    for (int index = disposeNum; index < inventory.itemCount; index++)
                    {
                        inventory.items[index] = inventory.items[index + 1];
                        inventory.items[index + 1] = null;
                    }
                    inventory.items[inventory.itemCount] = null;
                }
            }

            if (name == "Player(Owner)")
            {
                MoneySound.Play();
                if (item.Price == 0)
                {
                    UpdateAlarm("부서진 아이템입니다" + Environment.NewLine + "돈 " + "+0", 2);
                }
                else
                {
                    UpdateAlarm("돈 " + "+" + ((int)(item.Price * (1 + (float)ability / 10))), 1);
                }
            }
        }
    }
    
    /// <summary>
    /// Moves money and item ownership between this owner and the guest, rewards both, and ends the
    /// visit. The isItemGuests flag tells which way the item moves.
    /// </summary>
    public void Transaction()
    {
        float ownerReward = 0;
        float guestReward = 0;

        if (transaction.item.transaction.isItemGuests)
        {
            // The buyer's reward is the gap from the appraisal top to the price, as a share of the
            // price: a max of 3000 and a price of 2000 give 0.5 plus the deal bonus. The seller's
            // reward is the price's gain over the guest's minimum.
            ownerReward += (float)(transaction.appraisedPrice_max - transaction.item.transaction.finalPrice) / transaction.item.transaction.finalPrice + reward11_dealBonus;
            guestReward += (float)(transaction.item.transaction.finalPrice - guest.transaction.appraisedPrice_min) / guest.transaction.appraisedPrice_min + reward11_dealBonus;
            money -= transaction.item.transaction.finalPrice;
            guest.money += transaction.item.transaction.finalPrice;

            itemManager.UpdateHolder(transaction.item, this.gameObject);
            transaction.item.onSaled = true;
        }
        else
        {
            // The same two formulas as above, with their results given to the other party, because
            // here the owner sells.
            guestReward += (float)(transaction.appraisedPrice_max - transaction.item.transaction.finalPrice) / transaction.item.transaction.finalPrice + reward11_dealBonus;
            ownerReward += (float)(transaction.item.transaction.finalPrice - guest.transaction.appraisedPrice_min) / guest.transaction.appraisedPrice_min + reward11_dealBonus;
            money += transaction.item.transaction.finalPrice;
            guest.money -= transaction.item.transaction.finalPrice;

            itemManager.UpdateHolder(transaction.item, guest.gameObject);
            transaction.item.onSaled = false;
        }

        // Each reward is clamped to [-1, 1] and then passed through tan(x * 1.5). Since 1.5 stays
        // under pi/2, the result is finite and keeps its sign, ranging from about -14.1 to 14.1,
        // with 0.5 mapping to about 0.93.
        if(ownerReward > 1)
        {
            ownerReward = 1;
        }
        else if (ownerReward < -1)
        {
            ownerReward = -1;
        }
        AddReward(Mathf.Tan(ownerReward * 1.5f));

        if (guestReward > 1)
        {
            guestReward = 1;
        }
        else if (guestReward < -1)
        {
            guestReward = -1;
        }
        guest.AddReward(Mathf.Tan(guestReward * 1.5f));

        if(name == "Player(Owner)")
        {
            // Integer percent below list price: Price 1000 sold at 800 gives 20. A worthless item
            // (Price 0 or below) counts as Price 1, so paying for it is the dearest deal.
            int dealedPercent = (transaction.item.Price - transaction.item.transaction.finalPrice) * 100 / Mathf.Max(transaction.item.Price, 1);
            // The first recorded deal sets both records. Later, because of the else-if chain, a
            // deal can move only one of the two.
            if (endingData.infoNum[0] == 0 && endingData.infoNum[1] == 0) // First Clear, 최초 창업 가게, 최초 고액 팔이
            {
                mostCheapPercent = dealedPercent;
                mostExpensivePercent = dealedPercent;
                endingData.infoNum[0] = dayCount;
                endingData.infoNum[1] = dayCount;
                endingData.infoStr[0] = transaction.item.gameObject.GetComponent<SpriteRenderer>().sprite.name;
                endingData.infoStr[1] = transaction.item.gameObject.GetComponent<SpriteRenderer>().sprite.name;
            }
            else if (dealedPercent > mostCheapPercent)
            {
                mostCheapPercent = dealedPercent;
                endingData.infoNum[0] = dayCount;
                endingData.infoStr[0] = transaction.item.gameObject.GetComponent<SpriteRenderer>().sprite.name;
            }
            else if (dealedPercent < mostExpensivePercent)
            {
                mostExpensivePercent = dealedPercent;
                endingData.infoNum[1] = dayCount;
                endingData.infoStr[1] = transaction.item.gameObject.GetComponent<SpriteRenderer>().sprite.name;
            }

            UpdateAlarm("거래 완료!" + Environment.NewLine + transaction.item.transaction.finalPrice + "원이 차감됩니다.", 2);
            MoneySound.Play();
            UpdateSpeak("수고하세요.");
            StartCoroutine(guest.ExitStore_P());
        }
        else 
            guest.ExitStore();
        dealCount++;
        if (guest != null) guest.dealCount++;
        state.ActingGuestIn();
    }

    /// <summary>
    /// Rent rises 200 per day from 800: day 1 pays 800 and day 5 pays 1600. The bankrupt flag set
    /// here is what makes Update start GameOver for the player.
    /// </summary>
    public void DayEnding()
    {
        int pay = 800 + (dayCount - 1) * 200;
        money -= pay;
        Debug.Log(name + ": Day " + dayCount + "th Rental Cost(" + pay + ") is paid. Rest money: " + money);
        UpdateAlarm(dayCount.ToString() + "일차 " + "가게 대여료(" + pay + ")" + "가 지불되었습니다", 0);
        if (guest != null)
            guest.ExitStore();
        if (money < 0)
            bankrupt = true;

        if (dealCount == 0)
        {
            AddReward(reward15_noDealDay);
        }
    }
    
    public void UpdateSpeak(string speak)
    {
        if (name == "Player(Owner)")
        {
            FindObjectOfType<Player>().UpdateDialogue(speak);
        }
    }

    /// <summary>
    /// Copies both sides' appraisal ranges and the owner's offer into the two money graphs. In the
    /// tutorial, the guest side comes from TestGuest.
    /// </summary>
    public void UpdateSheet()
    {
        if (name == "Player(Owner)" && transaction.item != null && state.onBusiness)
        {
            if (dayEventManager.isTutorial)
            {
                TestGuest tGuest = FindObjectOfType<TestGuest>();
                guestGraph.appraise_min = tGuest.appraisedPrice_min;
                guestGraph.appraise_max = tGuest.appraisedPrice_max;
                if (guestOffer)
                    guestGraph.offerPrice = tGuest.offerPrice;
            }
            else
            {
                guestGraph.appraise_min = guest.transaction.appraisedPrice_min;
                guestGraph.appraise_max = guest.transaction.appraisedPrice_max;
                if (guestOffer)
                    guestGraph.offerPrice = transaction.item.transaction.guestPrice;
            }
            ownerGraph.appraise_min = transaction.appraisedPrice_min;
            ownerGraph.appraise_max = transaction.appraisedPrice_max;
            ownerGraph.offerPrice = transaction.item.transaction.ownerPrice;

            GameObject.Find("Preserve time").GetComponent<Text>().text = transaction.appraisalCount.ToString();
            GameObject.Find("Bargain time").GetComponent<Text>().text = transaction.bargainCount.ToString();
        }
    }

    /// <summary>
    /// The gage moves one step per press, stopping at 2 * percentLimit here and at 0 in
    /// BargainDown. Both require an appraisal and refresh the preview price.
    /// </summary>
    public void BargainUp()
    {
        if (transaction.appraisalCount == 0)
        {
            UpdateAlarm("물품을 한번 이상 감정해야합니다", 2);
        }
        else
        {
            if (bargainGage < percentLimit * 2)
            {
                bargainGage++;
            }

            BargainGageCaculate();
        }
    }

    public void BargainDown()
    {
        if (transaction.appraisalCount == 0)
        {
            UpdateAlarm("물품을 한번 이상 감정해야합니다", 2);
        }
        else
        {
            if (bargainGage > 0)
            {
                bargainGage--;
            }

            BargainGageCaculate();
        }
    }
    
    /// <summary>
    /// Turns the gage into rate, one tenth per step away from percentLimit: gage 12 with limit 9
    /// gives 0.3, so a finalPrice of 2000 previews 2600. The rate stays set for BargainUpdate to
    /// apply.
    /// </summary>
    void BargainGageCaculate()
{
        rate = 0;
        if(bargainGage == percentLimit)
        {
            rate = 0;
        }
        else
        {
            rate = (bargainGage - percentLimit) / 10f;
        }
        ownerGraph.offerPrice = (int)(transaction.item.transaction.finalPrice * (1 + rate));
    }

    /// <summary>
    /// Player path for a bargain: it recomputes rate from the gage, then applies it through the
    /// same BargainUpdate as act 11.
    /// </summary>
    public void BargainOffer()
    {
        if (transaction.item.transaction.finalPrice != 0)
        {
            BargainGageCaculate();
            BargainUpdate();
            UpdateSheet();
        }
        else
        {
            if(name == "Player(Owner)")
                UpdateSpeak("아직 얼마인지 말해주시지 않으셨습니다만...");
        }
    }

    /// <summary>
    /// While acting is allowed, timerTime is zeroed so the alarm shows at once. During a timed act,
    /// the alarm waits the current timerTime.
    /// </summary>
    public void UpdateAlarm(string say, int neu_pos_neg)
    {
        if (state.actAble)
            timerTime = 0;

        if (name == "Player(Owner)")
        {
            StartCoroutine(UpdaterAlarmTimer(say, neu_pos_neg));
        }
    }

    IEnumerator UpdaterAlarmTimer(string say, int neu_pos_neg)
    {
        // The wait is fixed when the coroutine starts, so a later change to timerTime does not
        // move an alarm that is already waiting.
        yield return new WaitForSeconds(timerTime);
        FindObjectOfType<Player>().UpdateAlarm(say, neu_pos_neg);
    }

    /// <summary>
    /// Returns the index of the visitor name, or -1 if it is absent. It returns 0 when there are no
    /// records at all, which matches the slot CheckRecord gives the first record it creates.
    /// </summary>
    public int FindRecord(string name)
    {
        if (records != null)
        {
            for (int i = 0; i < records.Length; i++)
            {
                if (records[i].name == name)
                {
                    return i;
                }
            }
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Called on a visitor's arrival. A new name gets a fresh record at the end; a known name with
    /// a saved dealing for the current item restores that negotiation into both transactions. In
    /// every case visitedTime is incremented and shown.
    /// </summary>
    public void CheckRecord(string name)
    { 
        int findIndex = FindRecord(name);
        if (records == null)
        {
            records = new Record[1];
            records[0] = new Record(name);
        }
        else if (findIndex == -1)
        {
            findIndex = records.Length;

            Record[] tmpRecord = new Record[findIndex + 1];

            for (int i = 0; i < findIndex; i++)
            {
                tmpRecord[i] = records[i];
            }

            tmpRecord[findIndex] = new Record(name);
            records = tmpRecord;
        }
        else
        {
            int dealNum = -1;

            if (records[findIndex].dealing != null)
            {
                // If the item appears more than once, the last match wins. Null slots are skipped.
                for (int i = 0; i < records[findIndex].dealing.Length; i++)
                {
                    if (records[findIndex].dealing[i] != null && records[findIndex].dealing[i].item == transaction.item)
                    {
                        dealNum = i;
                    }
                }
                if (dealNum == -1)
                {
                    records[findIndex].AddDealing();
                }
                else
                {
                    Debug.Log("dealNum" + dealNum);

                    // The matched dealing is first moved to the front, so the restore below always
                    // reads dealing[0].
                    if (dealNum != 0)
                        records[findIndex].SwipeDealing(dealNum);

                    transaction.appraisalCount = records[findIndex].dealing[0].appraiseTime;
                    transaction.bargainCount = records[findIndex].dealing[0].bargainTime;
                    guest.transaction.appraisedPrice_min = records[findIndex].dealing[0].guest_min;
                    guest.transaction.appraisedPrice_max = records[findIndex].dealing[0].guest_max;
                    transaction.item.transaction.guestPrice = records[findIndex].dealing[0].guest_offer;
                    transaction.appraisedPrice_min = records[findIndex].dealing[0].owner_min;
                    transaction.appraisedPrice_max = records[findIndex].dealing[0].owner_max;
                    transaction.item.transaction.ownerPrice = records[findIndex].dealing[0].owner_offer;

                }
            }
            else
            {
                // A known visitor without a dealing array gets one null slot. Later searches skip
                // it, and UpdateRecord adds a real entry in front of it.
                records[findIndex].dealing = new Record.Dealing[1];
            }
        }
        records[findIndex].visitedTime++;
        GameObject.Find("Visited time").GetComponent<Text>().text = records[findIndex].visitedTime.ToString();
    }

    /// <summary>
    /// Saves the current negotiation for a visitor into the front dealing. This needs a record for
    /// the name, so CheckRecord must have run for it first.
    /// </summary>
    public void UpdateRecord(string name)
    {
        int findIndex = FindRecord(name);
        int dealNum = -1;

		if (records[findIndex].dealing == null)
		{
            records[findIndex].dealing = new Record.Dealing[1];
		}

        for (int i = 0; i < records[findIndex].dealing.Length; i++)
		{
            if (records[findIndex].dealing[i] != null && records[findIndex].dealing[i].item == transaction.item)
			{
                dealNum = i;
			}
		}

        // An item not yet seen gets a new blank entry at the front; a known one is moved to the
        // front. Either way, dealing[0] is then the slot overwritten below.
        if (dealNum == -1)
        {
            records[findIndex].AddDealing();
        }
        else if (dealNum != 0)
            records[findIndex].SwipeDealing(dealNum);

        records[findIndex].dealing[0].appraiseTime = transaction.appraisalCount;
        records[findIndex].dealing[0].bargainTime = transaction.bargainCount;
        records[findIndex].dealing[0].item = transaction.item;
        records[findIndex].dealing[0].guest_min = guest.transaction.appraisedPrice_min;
        records[findIndex].dealing[0].guest_max = guest.transaction.appraisedPrice_max;
        records[findIndex].dealing[0].guest_offer = transaction.item.transaction.guestPrice;
        records[findIndex].dealing[0].owner_min = transaction.appraisedPrice_min;
        records[findIndex].dealing[0].owner_max = transaction.appraisedPrice_max;
        records[findIndex].dealing[0].owner_offer = transaction.item.transaction.ownerPrice;
    }

    /// <summary>
    /// Deal history for one visitor name. The dealing array is kept with the most recently touched
    /// item first.
    /// </summary>
    [System.Serializable]
    public class Record
    {
        public string name;
        public int visitedTime;
        public Dealing[] dealing;
        public Record()
        {
            visitedTime = 0;
        }

        public Record(string name)
        {
            this.name = name;
            visitedTime = 0;
        }

        /// <summary>
        /// Grows the array by one, with the blank entry in front and older ones shifted back: [A,B]
        /// becomes [new,A,B]. This requires dealing to be non-null.
        /// </summary>
        public void AddDealing()
        {
            Dealing[] tmpDealing = new Dealing[dealing.Length + 1];
            for(int i = 0; i < dealing.Length; i++)
			{
                tmpDealing[i + 1] = dealing[i];
			}
            tmpDealing[0] = new Dealing();
            dealing = tmpDealing;
        }

        /// <summary>
        /// Moves dealing[num] to the front and shifts 0..num-1 down one. Entries past num stay where
        /// they are.
        /// </summary>
        public void SwipeDealing(int num)
        {
            // Example: [A,B,C,D] with num 2 becomes [C,A,B,D].
            Dealing[] tmpDealing = (Dealing[])dealing.Clone();
            for (int i = num; i > 0; i--)
            {
                tmpDealing[i] = dealing[i - 1];
            }
            tmpDealing[0] = dealing[num];
            dealing = tmpDealing;
        }
        /// <summary>
        /// Snapshot of one negotiation over one item: the appraisal and bargain counts, plus each
        /// side's range and offer, for CheckRecord to restore.
        /// </summary>
        [System.Serializable]
        public class Dealing
        {
            public int appraiseTime, bargainTime;
            public Item item;
            public int guest_min, guest_max, guest_offer, owner_min, owner_max, owner_offer;
            public Dealing()
            {
                appraiseTime = 0;
                bargainTime = 0;
            }
        }
    }
}
