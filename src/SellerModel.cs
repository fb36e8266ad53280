/*
 * Models one seller in the village trading game: coins, workers, machines, mana, reputation,
 * spells, stock and one PastRecord per round. Most setters store the value and then push it to the
 * village game UI under the seller's position, so any assignment also redraws. Each round needs
 * StartTurn and EndTurn in pairs. StartTurn appends the round's record and resets the per-turn
 * counters; EndTurn charges salary plus maintenance and ages spells, workers and stock. Clear
 * resets the seller for a new match.
 */
using UnityEngine;
using System.Collections.Generic;
using Lean;
using village.utility;

public class SellerModel : thelab.mvc.Model<MagiTech>
{    
    /// <summary>
    /// A pending spell cast or product sale, tagged with the acting player, the target villager and
    /// the round. actionType tells which of spell or product it carries.
    /// </summary>
    public class QueueAction
    {
        public enum ActionType
        {
            Spell,
            Product
        }

        public QueueAction(ActionType type)
        {
            actionType = type;
        }

        public ActionType actionType;
        public SpellAsset spell;
        /// <summary>
        /// Starts as an empty Sale, so product is never null, even for spell actions.
        /// </summary>
        public VillageGameModel.Segment.Sale product = new VillageGameModel.Segment.Sale();
        public string guid;
        public string player_id;
        public int villager_index;
        public int round;
        public Color color;
        public int villager_left;
        public JSONObject jsonInfo;
    }

    public Storage storage = new Storage();

    public FixedResources fixedResources = new FixedResources();
    public bool isReady;
    public string playerName;
    public Sprite icon;
    public string guid;
    public List<PastRecord> records = new List<PastRecord>();
    public string position;
    HeroAsset m_hero;
    public Color32 m_color;
    int m_coins = 0;
    public int occupiedCapacity = 0;

    public Dictionary<string, int> assetSetting = new Dictionary<string, int>();

    public List<JSONObject> activeSpells = new List<JSONObject>();

    public HeroAsset hero
    {
        get{ return m_hero;  }
        // Setting a hero also copies its icon and rebuilds the spells from the current village, so
        // the village must be chosen first. A null hero throws on value.icon.
        set
        {
            m_hero = value;
            icon = value.icon;

            VillageAsset asset = app.model.game.village.current;
            ReplenishSpell(asset, value);
        }
    }

    public int coins
    {
        get{ return m_coins; }

        set{
            // The rate is five percent of the change: going from 100 to 140 coins gives 2.0.
            // m_coins is written after SetCoin, so the UI still gets the old value alongside the
            // new one.
            float rate = (float)(value - m_coins) * 0.05f;
            app.view.ui.village.game.SetCoin(value, m_coins, rate, position);
            m_coins = value;
        }
    }

    public int worker
    {
        // The count is the fixed workers plus the flexible ones. The setter only replaces
        // fixedWorker, so setting 3 while holding 2 flexible workers reads back as 5.
        get{ return fixedResources.fixedWorker + fixedResources.flexibleWokers.Count;}
        set
        {
            fixedResources.fixedWorker = value;
            app.view.ui.village.game.SetWorker(value + fixedResources.flexibleWokers.Count, position);
        }
    }

    int m_machine = 0;
    public int machine
    {
        get{ return m_machine;}

        set
        {
            m_machine = value;
            app.view.ui.village.game.SetMachine(value, position);
        }
    }

    public int busyMachine = 0;

    int m_mana = 0;
    public int mana
    {
        get{ return m_mana;}

        set
        {
            m_mana = value;
            // Mana is the only stat here that also updates the HUD.
            app.view.ui.hud.SetMana(value);
            app.view.ui.village.game.SetMana(value, position);
        }
    }

    int m_reputation = 0;
    public int reputation
    {
        get{ return m_reputation;}
        set
        {
            m_reputation = value;
            app.view.ui.village.game.SetReputation(value, position);
        }
    }

    List<SpellAsset> m_spells = new List<SpellAsset>();
    public List<SpellAsset> spells
    {
        get { return m_spells; }
        set { m_spells = value; }
    }

    public int totalCost
    {
        // Sums over every past round: the cost of the products ordered that round, plus its salary
        // and maintenance.
        get{
            int tmp = 0;
            foreach(var record in records)
            {
                tmp += record.storage.GetAllProductCost();
                tmp += record.salary + record.maintenance;
            }
            return tmp;
        }
    }

    public int salary
    {
        get{ return fixedResources.salary; }
    }

    public int maintenance
    {
        // If machineCost were 10, three machines would cost 30 per round.
        get{ return machine * VillageModel.machineCost; }
    }

    public void ReplenishSpell(VillageAsset village, HeroAsset p_hero)
    {
        // A missing village counts as false and leaves the spells unchanged. So does a village
        // that does not allow spells.
        if (village && village.allowSpell)
        {
            spells = new List<SpellAsset>(p_hero.ability);
            if (village.level == 1)
            {
                // At level 1 only the hero's first ability is kept. A hero with no abilities
                // throws here.
                spells.Clear();
                spells.Add(p_hero.ability[0]);
            }
        }
    }

    public int GetSpellCount(string p_guid)
    {
        // Counts copies, since the spell list can hold the same spell more than once.
        return spells.FindAll((it) => { return it.guid == p_guid; }).Count;
    }

    public void SpellPerishHandler()
    {
        // Each active spell loses one duration per call, and any spell at zero or below is
        // dropped. A spell with duration 1 is gone after the next EndTurn.
        foreach (var item in activeSpells)
        {
            item.GetField("duration").n--;
        }

        activeSpells.RemoveAll((x) => { return x.GetField("duration").n <= 0; });
    }

    public List<SpellAsset> GetUniqueSpells()
    {
        // Works on a sorted copy so that duplicate guids sit next to each other. After RemoveAt, i
        // steps back so the shifted element is checked too: A, A, B becomes A, B.
        List<SpellAsset> uniqueList = new List<SpellAsset>(spells.ToArray());
        uniqueList.Sort((a, b)=>{
            return string.Compare(a.guid, b.guid);
        });

        for(int i=1; i<uniqueList.Count; i++)
        {
            if (uniqueList[i-1].guid == uniqueList[i].guid)
            {
                uniqueList.RemoveAt(i--);
            }
        }
        return uniqueList;
    }

    public void SetInitialProduct(MagitechAsset asset, int num)
    {
        // Adds num products of the "classic" type straight to the inventory, all marked as round
        // 0.
        for(int i=0; i<num; i++)
            storage.Add(asset, guid, "classic", 0);
    }
    
    public virtual void StartTurn()
    {
        // On the first turn the machine count comes from the village setup. Later turns keep
        // whatever the seller has.
        if (records.Count == 0)
            machine = app.model.game.village.current.machine;
        // The new record holds the same FixedResources object the seller uses during this turn.
        records.Add(new PastRecord(fixedResources, machine));
        occupiedCapacity = 0;
        busyMachine = 0;
        // Mana equals the number of turns started: 1 in the first round, 3 in the third.
        mana = records.Count;
        isReady = false;
        storage.SetProductStatus(Storage.Product.Status.Idle);
        storage.productOrderQueue.Clear();
    }

    public virtual void EndTurn()
    {
        // With a salary of 20 and maintenance of 30, this takes 50 coins. The charge goes through
        // the coins setter, so the UI updates too.
        coins -= salary + maintenance;
        // The round's record keeps the workers it charged; the seller goes on with a copy.
        fixedResources = new FixedResources { fixedWorker = fixedResources.fixedWorker, flexibleWokers = new List<FixedResources.Worker>(fixedResources.flexibleWokers) };
        // Aging runs after the charge, so workers and spells that expire now were still counted
        // for this round.
        SpellPerishHandler();
        fixedResources.WorkerPerishHandler();
        storage.PerishHanlder();
    }

    public virtual void Clear()
    {
        // Storage and workers are replaced with new objects, and the stats are zeroed through
        // their setters, which also refreshes the UI. The hero and spells are kept.
        records.Clear();
        storage = new Storage();
        fixedResources = new FixedResources();
        coins = 0;
        machine = 0;
        reputation = 0;
        worker = 0;
        activeSpells.Clear();
    }
}
