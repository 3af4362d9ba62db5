/*
 * Drives an ML-Agents guest that carries items from shop to shop and tries to sell them to owners.
 * Each frame Update reads the latest action and Action routes it by the day phase in
 * dayEventManager.process: 1 for preparation and level-ups, 2 for business, 3 for end of day,
 * where the episode is scored and may end. EnterStore links the guest, an owner and the first
 * inventory item to one another, and ExitStore or ExitStore_P undo every one of those links and
 * clear both transactions. Rewards are added along the way, and CollectObservations reports the
 * state as a fixed-length vector.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Policies;
using Unity.MLAgents.Actuators;

/// <summary>
/// An agent whose money, inventory, abilities and view of the owners are rebuilt at each episode
/// start; owners reach it through owner.guest while a visit lasts.
/// </summary>
[Serializable]
public class Guest : CharacterAgent
{
    [Serializable]
    public class StatusGuest : Status
    {
        public enum Priority
        {
            morality, service, reputation
        }
        private Priority[] priority;
        /// <summary>
        /// Sets all three values to n and shuffles the priority order with a Fisher–Yates swap;
        /// Random.Range(int, int) excludes its upper bound, so j falls in 0..i. For three entries
        /// the loop runs with i = 2 and then i = 1, which makes each of the six orders equally
        /// likely.
        /// </summary>
        public StatusGuest(float n = 2.0f)
        {
            morality = n;
            service = n;
            reputation = n;
            priority = new Priority[]{Priority.morality, Priority.service, Priority.reputation};
            int i = priority.Length;
            while (i > 1)
            {
                i--;
                int j = UnityEngine.Random.Range(0, i + 1);
                Priority value = priority[j];
                priority[j] = priority[i];
                priority[i] = value;
            }
        }
    }
    /// <summary>
    /// Holds the action array taken from GetAction on each frame: index 0 picks an ability, 1 the
    /// main action, 2 the answer to an offer, and 3 the value handed to Bargain.
    /// </summary>
    public float[] guestAction;
    public CharacterAgent.TransactionInfo transaction;      // 거래중인 아이템 정보
    public Owner owner;                         // 이탐구중인 Owner
    public StatusGuest status;       // 손님의 가게주인에 대한 인식

    /// <summary>
    /// Holds one Status per owner, indexed like dayEventManager.owner; CollectInfo fills it with
    /// values copied from the owners.
    /// </summary>
    public Status[] info;

    /// <summary>
    /// Builds the state object used by later frames and the per-owner info array; ownerNum must not
    /// exceed the length of dayEventManager.owner, because CollectInfo reads both arrays at the
    /// same index.
    /// </summary>
    private void Start()
    {
        abilities = new Abilities(3);
        inventory = new Inventory(abilities.stockMax.level);
        dayCount = 1;
        dealCount = 0;
        money = 0;
        wealth = 0;
        state = new State();
        dayEventManager = FindObjectOfType<DayEventManager>();
        itemManager = FindObjectOfType<ItemManager>();
        info = new Status[dayEventManager.ownerNum];
        for (int i = 0; i < info.Length; i++)
        {
            info[i] = new Status();
        }
    }

    /// <summary>
    /// Always adds 23 values, 17 fixed ones and then 6 about the current deal, so every position
    /// keeps its meaning whether or not the guest is in a shop.
    /// </summary>
    public override void CollectObservations(VectorSensor sensor)
    {
        sensor.AddObservation(dayEventManager.process);
        sensor.AddObservation((inventory.itemCount)/10);
        sensor.AddObservation((money)/100000);
        sensor.AddObservation((abilities.stockMax.level)/10);
        sensor.AddObservation((abilities.leadTime.level)/10);
        sensor.AddObservation((abilities.preservation.level)/10);
        sensor.AddObservation((abilities.repair.level)/10);
        sensor.AddObservation((abilities.collectInfoNum.level)/10);
        sensor.AddObservation((abilities.sociability.level)/10);
        sensor.AddObservation((abilities.appraisal.level)/10);
        sensor.AddObservation((abilities.selling.level)/10);
        sensor.AddObservation((status.morality)/100f);
        sensor.AddObservation((status.reputation)/100f);
        sensor.AddObservation((status.service)/100f);
        sensor.AddObservation(state.onBusiness);
        sensor.AddObservation(money);
        sensor.AddObservation(percent/100);
        if (owner !=  null) 
        {
            // The margin of the final price over the lowest estimate, scaled by 100000.
            sensor.AddObservation((transaction.item.transaction.finalPrice - transaction.appraisedPrice_min) / 100000f);
            sensor.AddObservation((transaction.item.bargainTime)/5);
            sensor.AddObservation(state.dealAccept);
            sensor.AddObservation(owner.state.dealAccept);
            sensor.AddObservation(owner.ownerAction[1]);
            sensor.AddObservation(owner.ownerAction[3]);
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

    public override void OnEpisodeBegin()
    {
        // After a completed episode its item objects are destroyed; the inventory is then emptied
        // and rebuilt below.
        if (CompletedEpisodes > 0)
        {
            for (int i = 0; i < inventory.items.Length; i++)
            {
                if (inventory.items[i] != null)
                {
                    Destroy(inventory.items[i].gameObject);
                }
            }
        }

        // The per-owner info is rebuilt only when an earlier run moved past day 1; otherwise the
        // existing array is kept.
        if (dayCount > 1)
        {
            info = new Status[dayEventManager.ownerNum];
            for (int i = 0; i < info.Length; i++)
            {
                info[i] = new Status();
            }
        }
        dayCount = 1;
        dealCount = 0;
        money = 0;
        wealth = 0;
        // The old inventory is emptied before it is replaced, after its item objects were
        // destroyed above.
        if (inventory != null) inventory.EmptyInventory();
        status = new StatusGuest(2.0f);
        // One ability starts at a random level from 1 to 9, because the integer Random.Range
        // excludes its maximum; the inventory below is then sized from the stockMax level.
        abilities = new Abilities(3, 4, 1, 1,
            1, 1, UnityEngine.Random.Range(1, 10), 1);
        inventory = new Inventory(abilities.stockMax.level);

        // Leaves any shop still held from the previous episode, so that no owner keeps a link to
        // this guest.
        if (owner != null) ExitStore();
        state.Waiting();

        transaction = new TransactionInfo();
    }

    private void Update()
    {
        // Hides the guest's sprite whenever it is not in a shop.
        if (!state.onBusiness)
        {
            GetComponent<SpriteRenderer>().enabled = false;
        }

        guestAction = GetAction();
        Action(guestAction);
        // Process 3 is the end-of-day phase. The checks below run on every frame while it lasts;
        // the clear rewards are added on its first frame only.
        if (dayEventManager.process == 3)
        {
            if (state.onBusiness) ExitStore();

            // Only the first true check of this chain applies, so reaching 200000 is rewarded even
            // if other failure conditions also hold.
            if (money >= 200000)
            {
                AddReward(reward06_getRich);
                EndEpisode();
            }
            else if (money <= -50000)
            {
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

            // The day checks run apart from the money chain above. For example, with dayCount 20
            // and money 150000, neither fail check matches, so both reward02 and reward03 are
            // added on the first end-of-day frame.
            if (dayCount == 5 && money < 50000)
            {
                AddReward(reward04_10dayFail);
                EndEpisode();
            }
            else if (dayCount >= 10 && !dayCleared)
            {
                AddReward(reward02_10dayClear);
            }
            if (dayCount == 10 && money < 100000)
            {
                AddReward(reward05_20dayFail);
                EndEpisode();
            }
            else if (dayCount >= 20 && !dayCleared)
            {
                AddReward(reward03_20dayClear);
            }
            // Set once this phase has been handled, so that the clear rewards are not added again
            // on later frames; any other phase clears the flag.
            dayCleared = true;
        }
        else
        {
            dayCleared = false;
        }
    }

    private void Action(float[] act)
    {
        if (dayEventManager.process == 1)           //준비시간, 능력 상승 등 가능
        {
            // A level-up is tried only after day 1. act[0] is one-based, so 3 asks for ability
            // index 2, and the price must be strictly below the current money.
            if (act[0] != 0 && dayCount > 1)
            {
                bool LvUp;
                int price;
                abilities.LevelCheck((int)act[0] - 1, out LvUp, out price);
                if (LvUp == true && money > price)
                {
                    money -= price;
                    abilities.LevelUp((int)act[0] - 1);
                    AddReward(reward16_levelUpBonus);
                }
                // The inventory is rebuilt at the current stockMax capacity. Only the first
                // itemCount slots are copied, so the held items are expected to sit at the front.
                Inventory temp = new Inventory(abilities.stockMax.level);
                for (int i = 0; i < inventory.itemCount; i++) {
                    temp.items[i] = inventory.items[i];
                }
                inventory = temp;
                inventory.SortInventory();
            }
            RequestDecision();
        }
        else if (dayEventManager.process == 2)      //영업시간
        {
            // While actAble stays false, each frame goes to Timer() instead of choosing a new
            // action.
            if (state.actAble == true)
            {
                // The branches below form one else-if chain: an accept or reject answer is checked
                // before anything else whenever the guest is in a shop, even if its inner
                // conditions then fail.
                if (act[1] > 0 ||  act[2] > 0 || act[3] > 0)
                {
                    if (act[2] == 1 && owner != null) //거래 응낙
                    {
                        // An answer counts only while the owner is waiting for a reply and a final
                        // price exists; it makes the guest agree and clears the owner's waiting
                        // flag.
                        if (owner.state.waitResponse == true && transaction.item.transaction.finalPrice != 0 && state.onBusiness == true)
                        {
                            if (owner.name == "Player(Owner)")
                            {
                                if (!owner.state.dealAccept)
                                {
                                    owner.UpdateSpeak(transaction.item.transaction.finalPrice + "에 거래하죠.");
                                }
                            }
                            timerTime = 3;
                            timer = true;
                            state.DealAgree();
                            owner.state.waitResponse = false;
                            AddReward(reward10_acceptDeal);
                        }
                    }
                    else if (act[2] == 2 && owner != null && state.onBusiness == true)
                    {
                        if (owner.state.waitResponse == true && transaction.item.transaction.finalPrice != 0 && !transaction.item.onSaled)
                        {
                            if (owner.name == "Player(Owner)" && owner.firstActing == true)
                            {
                                owner.UpdateSpeak("그 가격은 마음에 들지 않군요.");
                            }
                            timerTime = 3;
                            timer = true;
                            state.ActingGuestIn();
                            owner.state.waitResponse = false;
                        }
                    }
                    else if (owner == null && dayEventManager.openState == true
                     && GameObject.Find("Player(Owner)").GetComponent<Owner>().guest == null)
                    {
                        StartCoroutine(EnterStore(0));
                        timerTime = 1;
                        timer = true;
                    }
                    else if (act[1] >= 1 && act[1] <= 4 && owner == null)
                    {
                        // act[1] values 1 to 4 choose owner index 0 to 3, and only a shop with no
                        // guest can be entered. Index 0 is entered only while the store is open.
                        if (dayEventManager.owner[(int)act[1] - 1].GetComponent<Owner>().guest == null)
                        {
                            if (act[1] == 1)//플레이어에게 갓다.
                            {
                                if (dayEventManager.openState == true)
                                {
                                    StartCoroutine(EnterStore((int)act[1] - 1));
                                }
                            }
                            else
                            {
                                StartCoroutine(EnterStore((int)act[1] - 1));
                            }
                            timerTime = 1;
                            timer = true;
                            AddReward(reward09_goShop);
                        }
                    }
                    else if (act[1] == 5 && inventory.itemCount > 0) //가방에 있는 아이템 중 하나의 상태를 고친다.
                    {
                        SelectItem_C();
                        Repair(itemPick, abilities.repair.level);
                        // Busy time shrinks as leadTime rises: at level 4 the timer is set to 7.
                        timerTime = 11 - abilities.leadTime.level;
                        timer = true;
                        state.actAble = false;
                    }
                    else if (act[1] == 6) //모든 조합의 정보를 수집한다.
                    {
                        CollectInfo(abilities.collectInfoNum.level);
                        timerTime = 11 - abilities.leadTime.level;
                        timer = true;
                        state.actAble = false;
                    }
                    else if (act[1] == 7 && owner != null && state.onBusiness == true) // 가격 흥정
                    {
                        if (owner.state.waitResponse == true && transaction.item.transaction.finalPrice != 0)
                        {
                            // Bargain fills the rate field from act[3]; for the player's shop
                            // BargainUpdate then turns that rate into a new offer.
                            Bargain(act[3],out rate);
                            if (owner.name == "Player(Owner)")
                            {
                                BargainUpdate();
                                owner.UpdateSheet();
                            }
                            
                            timerTime = 3;
                            timer = true;
                            state.ActingGuestIn();
                            owner.state.waitResponse = false;
                        } 
                    }
                    else if (act[1] == 8 && owner != null) // 매장을 나감.
                    {
                        // Leaving before any appraisal, or before the owner has named a price, is
                        // only penalised and the guest stays in the shop.
                        if (transaction.appraisalCount == 0 || transaction.item.transaction.ownerPrice == 0)
                        {
                            AddReward(reward01_wrongAct);
                        }
                        else if (owner != null)
                        {
                            if (owner.name == "Player(Owner)")
                            {
                                owner.UpdateSpeak("안되겠네요. 다른 곳으로 가보겠습니다.");
                                owner.UpdateAlarm("손님이 퇴장합니다", 2);
                                StartCoroutine(ExitStore_P());
                            }
                            else
                            {
                                ExitStore();
                            }
                        }
                    }
                }
                // Added on every frame in which the guest may act, whether or not any branch above
                // ran, and a new decision is requested at once.
                AddReward(reward00_defaultTime); // 행동 1분 CFM
                RequestDecision();
            }
            else
            {
                Timer();
            }
        }
        else if (dayEventManager.process == 3)      //달 넘기기
        {
            state.Waiting();
        }
    }
    /// <summary>
    /// Runs once per ability level, and a level of 0 or below does nothing. Each pass copies one
    /// stat, chosen at random, of one owner, also chosen at random, into info. The same owner and
    /// stat can be drawn twice, so fewer distinct values than passes may be refreshed.
    /// </summary>
    public void CollectInfo(int ability)
    {
        for (; ability > 0; ability--)
        {
            int choice = UnityEngine.Random.Range(0, 3); //0 : morality, 1 : service, 2 : reputation
            int n = UnityEngine.Random.Range(0, info.Length);
            switch (choice)
            {
                case 0:
                    info[n].morality = dayEventManager.owner[n].GetComponent<Owner>().status.morality;
                    break;                        
                case 1:                   
                    info[n].service = dayEventManager.owner[n].GetComponent<Owner>().status.service;
                    break;                    
                case 2:                               
                    info[n].reputation = dayEventManager.owner[n].GetComponent<Owner>().status.reputation;  
                    break;
            }
        }
    }
    /// <summary>
    /// The number of offers is capped by the sociability level; at level 1 only one counter-offer
    /// is made, and later calls only speak the refusal line.
    /// </summary>
    private void BargainUpdate()
    {
        if (transaction.bargainCount < abilities.sociability.level)
        {
            if (transaction.item.transaction.guestPrice == 0)
            {
                transaction.item.transaction.guestPrice = transaction.appraisedPrice_max;
            }
            // Each offer scales the current final price and then becomes the new final price, so
            // offers compound. For example, 10000 with a rate of 0.1 gives 11000, and the cast
            // drops any fraction.
            transaction.item.transaction.guestPrice = (int)(transaction.item.transaction.finalPrice * (1 + rate));
            transaction.item.transaction.finalPrice = transaction.item.transaction.guestPrice;
            transaction.bargainCount++;
            if (owner.name == "Player(Owner)" && transaction.item.transaction.guestPrice != 0)
            {
                owner.UpdateSpeak(transaction.item.transaction.guestPrice + "은 어때요?");
                owner.UpdateAlarm("거래 정보 갱신", 0);
            }
        }
        else
        {
            if (owner.name == "Player(Owner)")
            {
                owner.UpdateSpeak("이제 가격 제안은 그만하겠습니다.");
            }
        }
    }
    /// <summary>
    /// Requires at least one item, with slot 0 filled, and always offers items[0]. It links owner,
    /// guest and item in both directions, and no new appraisal is made once appraisalCount reaches
    /// 5.
    /// </summary>
    public IEnumerator EnterStore(int n)
    {
        if (inventory.itemCount > 0 && inventory.items[0] != null)
        {
            owner = dayEventManager.owner[n].GetComponent<Owner>();
            owner.guest = this;
            owner.state.onBusiness = true;
            transaction.item = inventory.items[0];
            transaction.item.transaction.guest = this;
            transaction.item.transaction.owner = owner;
            transaction.item.transaction.isItemGuests = true;
            owner.transaction.item = transaction.item;
            if (transaction.appraisalCount < 5)
            {
                transaction.AppraiseItem(abilities.appraisal.level);
            }
            // The visit is recorded at once, so a guest sent out in its first second leaves it too;
            // on a return visit the saved estimates replace the appraisal above.
            if (owner.name == "Player(Owner)")
                owner.CheckRecord(name);
            state.ActingGuestIn();
            owner.UpdateSpeak("반갑습니다. " + transaction.item.name + "를 팔러 왔어요. 한번 살펴 봐 주시겠어요? ");
            
            yield return new WaitForSeconds(0.5f);

            // Named from n: a rival may already have sent the guest out.
            Debug.Log(this.name + " enters the " + dayEventManager.owner[n].name + "'s Shop to sell");

            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            // With nothing to sell the visit is penalised, owner is cleared, and the player UI
            // block below is skipped.
            AddReward(reward01_wrongAct);
            owner = null;
            yield return 0;
        }

        // 플레이어 정보 이미지
        if (owner != null && owner.name == "Player(Owner)")
        {
            // The desk animation plays only when the item's sprite is hidden.
            if (transaction.item != null && !transaction.item.GetComponent<SpriteRenderer>().enabled)
            {
                transaction.item.GetComponent<Animation>().Play("ShowItemOnDesk");
            }
            owner.UpdateSheet();
            owner.UpdateAlarm("방문객 정보 갱신", 0);
        }
    }
    /// <summary>
    /// The shop, transaction and item are kept in locals before the waits, so the teardown
    /// afterwards still refers to the shop being left even if the guest's fields change meanwhile.
    /// </summary>
    public IEnumerator ExitStore_P()
    {
        // Player(Owner) Exit from Coroutine
        Owner own = owner;
        TransactionInfo tran = transaction;
        Item item = transaction.item;
        if (own.name == "Player(Owner)")
            own.UpdateRecord(name);
        // Guest and owner are busy while the guest says goodbye, so neither agrees, pays or sends
        // the guest out again.
        timerTime = 3;
        timer = true;
        state.ActingGuestIn();
        own.timerTime = 3;
        own.timer = true;
        own.state.ActingGuestIn();
    
        yield return new WaitForSeconds(2.5f);
        state.Waiting();

        Debug.Log(this.name + " exits the " + own.name + "'s Shop");

        item.onDesk = false;

        // UI Close
        
        if (own.name == "Player(Owner)")
        {
            if (FindObjectOfType<BlindUI>().State == true)
                FindObjectOfType<BlindUI>().ZoomReverse();
            
            GetComponent<SpriteRenderer>().enabled = false;
            if (item)
            {
                item.gameObject.transform.SetParent(GameObject.Find("Item on Inventory").transform, false);
                item.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
        if (item)
        {
            item.transaction.ResetInfo();
        }
        tran.Reset_Tran();
        // Restores the owner's bargain gauge to its limit, ready for the next guest.
        own.bargainGage = own.percentLimit;
        own.guest = null;
        own.state.onBusiness = false;

        own.transaction.Reset_Tran();
        owner = null;

        //페널티
        AddReward(reward17_ExitStore);

        // 오픈 딜레이 : 1초
        // The door pauses for a second, then is as open as the sign shows.
        dayEventManager.openState = false;
        yield return new WaitForSeconds(1.0f);
        dayEventManager.openState = FindObjectOfType<DoorFlip>().openState;
    }
    /// <summary>
    /// Leaves the shop at once and does nothing when the guest is in no shop. It is called at
    /// episode start, at end of day and for leaving a shop other than the player's.
    /// </summary>
    public void ExitStore()
    {
        if (owner != null)
        {
            Debug.Log(this.name + " exits the " + owner.name + "'s Shop");
         
            // For the player's shop, the visit is recorded, the item is put back under the
            // inventory object and hidden, the zoomed view is reversed and the player's selection
            // is cleared.
            if (owner.name == "Player(Owner)" && transaction.item != null)
            {
                owner.UpdateRecord(name);
                transaction.item.gameObject.transform.SetParent(GameObject.Find("Item on Inventory").transform, false);
                transaction.item.gameObject.GetComponent<SpriteRenderer>().enabled = false;
                if (FindObjectOfType<BlindUI>().State == true)
                    FindObjectOfType<BlindUI>().ZoomReverse();
                GetComponent<SpriteRenderer>().enabled = false;
                owner.UpdateAlarm("손님 퇴장", 2);
                dayEventManager.playerSelection = false;
            }
            transaction.item.onDesk = false;

            transaction.item.transaction.ResetInfo();
            transaction.Reset_Tran();
            // Both sides are reset in the same way as at the end of ExitStore_P, so the owner is
            // free for the next guest.
            owner.bargainGage = owner.percentLimit;
            owner.guest = null;
            owner.state.onBusiness = false;
            owner.transaction.Reset_Tran();
            owner = null;
            state.Waiting();
            AddReward(reward17_ExitStore);
        }
    }
}
