/*
 * Holds the player's items and applies every add, remove, equip, unequip and dismantle request
 * that arrives as a command through Manager.CDCore, then re-broadcasts each handled command as a
 * report. Items live in two views that must hold the same objects: a flat list and a dictionary
 * keyed by template id. Init must finish before any command, because it builds both collections
 * and the factory table that every Create overload reads. Reports of added items feed back in and
 * enforce duplicate rules for blueprints and lore, which can issue further remove and add
 * commands. Static cheat methods at the end drive the same command path.
 */
using Allalor.Igloo.CheatManager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Registers as a save participant and as both a command and a report listener on CDCore; Register
/// publishes the instance as Manager.Inventory before Init runs.
/// </summary>
public class InventoryManager : AbstractManager, ISave, ICDCommandListener, ICDReportListener
{
    /// <summary>
    /// Same items as m_ItemList, grouped by template Id; an id key can remain with an empty list
    /// after its items are removed.
    /// </summary>
    private Dictionary<string, List<BaseItem>> m_ItemIdDict;
    /// <summary>
    /// Authoritative item list: saves copy it, loads replace it, and the id dictionary is rebuilt
    /// from it.
    /// </summary>
    private List<BaseItem> m_ItemList;

    /// <summary>
    /// Maps each concrete item type to the Create method of one throwaway instance of that type, so
    /// an item can be built from its data's ClassTypeReference.Type.
    /// </summary>
    private Dictionary<Type, Func<DItem, BaseItem>> m_ItemFactoryDict;

    // Properties
    public List<BaseItem> ItemList
    {
        get { return m_ItemList; }
    }

    public Dictionary<string, List<BaseItem>> ItemIdDict
    {
        get { return m_ItemIdDict; }
    }

    // Overrides
    public override void Register()
    {
        Manager.Inventory = this;
        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_REGISTER_ENDED, new object[] { "InventoryManager" });
    }

    public override IEnumerator Init()
    {
        // Listeners are registered before the collections exist, so any dispatch that arrives
        // during the later yields would find them still unset.
        Manager.Save.Register((ISave)this);
        Manager.CDCore.Register((ICDCommandListener)this);
        Manager.CDCore.Register((ICDReportListener)this);

        m_ItemIdDict = new Dictionary<string, List<BaseItem>>();
        m_ItemList = new List<BaseItem>();
        // The factory scan yields frame by frame, so base.Init and the ready report wait until
        // every IItem type is registered.
        yield return StartCoroutine(InitItemFactoryDict());
        yield return base.Init();

        Manager.CDCore.BroadcastReport(CDDispatchId.MANAGER_READY_TO_RUN, new object[] { "InventoryManager" });
    }

    private void OnDestroy()
    {
        // CDCore can already be gone at teardown, so unregistering is skipped then.
        if (Manager.CDCore != null)
        {
            Manager.CDCore.Unregister((ICDCommandListener)this);
            Manager.CDCore.Unregister((ICDReportListener)this);
        }
    }

    /// <summary>
    /// Scans the executing assembly for types that have a public parameterless constructor and
    /// implement IItem, directly or through a base type, since GetInterfaces returns inherited
    /// interfaces too.
    /// </summary>
    private IEnumerator InitItemFactoryDict()
    {
        m_ItemFactoryDict = new Dictionary<Type, Func<DItem, BaseItem>>();

        Type[] l_Types = Assembly.GetExecutingAssembly().GetTypes();

        List<IItem> l_Instances = new List<IItem>();

        for (int i = 0; i < l_Types.Length; i++)
        {
            ConstructorInfo l_EmptyConstructor = l_Types[i].GetConstructor(Type.EmptyTypes);
            if (l_EmptyConstructor == null)
            {
                continue;
            }

            Type[] l_Interfaces = l_Types[i].GetInterfaces();

            for (int j = 0; j < l_Interfaces.Length; j++)
            {
                if (l_Interfaces[j] == typeof(IItem))
                {
                    l_Instances.Add(Activator.CreateInstance(l_Types[i]) as IItem);
                    // Waits one frame per instance created, spreading the reflection cost over
                    // several frames.
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        for (int i = 0; i < l_Instances.Count; i++)
        {
            // Keyed by the runtime type, so a later type with the same runtime type would
            // overwrite the earlier entry.
            m_ItemFactoryDict[l_Instances[i].GetType()] = l_Instances[i].Create;
        }
    }

    /// <summary>
    /// Builds fresh data from the template registered under aId and hands it to the factory for its
    /// class type; the Dictionary indexer throws KeyNotFoundException if that type was never
    /// registered.
    /// </summary>
    public BaseItem Create(string aId)
    {
        TItem l_BaseItemTemplate = TemplateConfig.GetItem(aId);

        DItem l_BaseItemData = l_BaseItemTemplate.GenerateData();
        BaseItem l_BaseItem = m_ItemFactoryDict[l_BaseItemData.ClassTypeReference.Type].Invoke(l_BaseItemData);

        return l_BaseItem;
    }

    /// <summary>
    /// Looks up the factory by the template's class type, while the other overloads use the
    /// generated data's class type.
    /// </summary>
    public BaseItem Create(TItem aBaseItemTemplate)
    {
        DItem l_BaseItemData = aBaseItemTemplate.GenerateData();
        BaseItem l_BaseItem = m_ItemFactoryDict[aBaseItemTemplate.ClassTypeReference.Type].Invoke(l_BaseItemData);

        return l_BaseItem;
    }

    public BaseItem Create(DItem aBaseItemData)
    {
        BaseItem l_BaseItem = m_ItemFactoryDict[aBaseItemData.ClassTypeReference.Type].Invoke(aBaseItemData);

        return l_BaseItem;
    }

    /// <summary>
    /// Each handled command is re-broadcast as a report with the same parameters, so report
    /// listeners, including this class, see it only after the inventory has changed.
    /// </summary>
    public void OnCommand(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.ITEM_ADD:
                OnItemAddCommand(aCDDispatch);
                Manager.CDCore.BroadcastReport(aCDDispatch.m_DispatchID, aCDDispatch.m_Params);
                break;

            case CDDispatchId.ITEM_REMOVE:
                OnItemRemove(aCDDispatch);
                Manager.CDCore.BroadcastReport(aCDDispatch.m_DispatchID, aCDDispatch.m_Params);
                break;

            case CDDispatchId.EQUIP_ITEM:
                // Params are the target container, the item to equip and the slot index, in that
                // order.
                EquipItem((BaseContainerEquipable)aCDDispatch.m_Params[0], (BaseContainerEquipable)aCDDispatch.m_Params[1], (int)aCDDispatch.m_Params[2]);
                Manager.CDCore.BroadcastReport(aCDDispatch.m_DispatchID, aCDDispatch.m_Params);
                break;

            case CDDispatchId.UNEQUIP_ITEM:
                OnUnequip(aCDDispatch);
                Manager.CDCore.BroadcastReport(aCDDispatch.m_DispatchID, aCDDispatch.m_Params);
                break;

            case CDDispatchId.DISMANTLE_ITEM:
                DismantleItem((BaseContainerEquipable)aCDDispatch.m_Params[0]);
                Manager.CDCore.BroadcastReport(aCDDispatch.m_DispatchID, aCDDispatch.m_Params);
                break;
        }
    }

    /// <summary>
    /// Only ITEM_ADD reports are handled here; the item is already in the inventory when this runs.
    /// </summary>
    public void OnReport(CDDispatch aCDDispatch)
    {
        switch (aCDDispatch.m_DispatchID)
        {
            case CDDispatchId.ITEM_ADD:
                OnItemAddReport(aCDDispatch);
                break;
        }
    }

    private void OnItemAddCommand(CDDispatch aCDDispatch)
    {
        // A positive m_Quantity goes through the quantity overload, truncated to int (2.7 becomes
        // 2); zero or negative adds just the single item.
        DispatchAddItemContent l_Content = ((DispatchAddItemContent)aCDDispatch.m_Params[0]);

        if (l_Content != null)
        {
            if (l_Content.m_Quantity > 0)
            {
                AddItem(l_Content.m_Item, (int)l_Content.m_Quantity);
            }
            else
            {
                AddItem(l_Content.m_Item);
            }
        }
        else
        {
            Debug.LogError("ERROR :: Impossible to Add item from command, Content is null");
        }
    }

    private void OnItemAddReport(CDDispatch aCDDispatch)
    {
        DispatchAddItemContent l_Content = ((DispatchAddItemContent)aCDDispatch.m_Params[0]);

        if (l_Content != null)
        {
            // Both checks run independently, so a type that is both a Blueprint and a RaceLoreItem
            // gets both treatments.
            if (l_Content.m_Item is Blueprint)
            {
                OnBlueprintAdded(l_Content);
            }

            if (l_Content.m_Item is RaceLoreItem)
            {
                OnLoreAdded(l_Content);
            }
        }
        else
        {
            Debug.LogError("ERROR :: Impossible to repport Add Item, Content is null");
        }
    }

    /// <summary>
    /// Compares the new blueprint with every other owned blueprint for the same recipe, skipping
    /// itself by UniqueId, and resolves duplicates by issuing further commands.
    /// </summary>
    private void OnBlueprintAdded(DispatchAddItemContent aContent)
    {
        Blueprint l_Blueprint = (Blueprint)aContent.m_Item;

        // The report quantity is a float, rounded here; 2.5 rounds to 2 under Mathf.RoundToInt.
        int l_BlueprintActionQty = Mathf.RoundToInt(aContent.m_Quantity);

        DBlueprint l_BlueprintData = l_Blueprint.GetData<DBlueprint>();

        List<BaseItem> l_BlueprintList = TryGetItems(EItemCategory.Blueprint);
        for (int i = 0; i < l_BlueprintList.Count; i++)
        {
            DBlueprint l_BlueprintInListData = l_BlueprintList[i].GetData<DBlueprint>();

            if (l_BlueprintInListData.GetRecipe().Id != l_BlueprintData.GetRecipe().Id || l_BlueprintList[i].UniqueId == l_Blueprint.UniqueId)
            {
                continue;
            }

            // An owned consumable is replaced by a new permanent one: one owned copy is removed
            // and no currency is given.
            if (l_BlueprintInListData.IsPermanent == false && l_BlueprintData.IsPermanent == true)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(l_BlueprintList[i], 1, EventReasons.ItemUpgrade, aContent.m_Location, "Replacing consumable blueprint by permanent blueprint") });
             }
            else if (l_BlueprintInListData.IsPermanent == true && l_BlueprintData.IsPermanent == false)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(l_Blueprint, l_BlueprintActionQty, EventReasons.ItemUpgrade, aContent.m_Location, "Removing consumable blueprint because we already have permanent") });
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(l_BlueprintInListData.SellPrice.GetItem()), l_BlueprintInListData.SellPrice.Quantity * l_BlueprintActionQty, EventReasons.ItemUpgrade, aContent.m_Location, "Giving currency for consumable blueprints because we already have the permanent") });
            }
            else if (l_BlueprintInListData.IsPermanent == true && l_BlueprintData.IsPermanent == true)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(l_Blueprint, l_BlueprintActionQty, EventReasons.ItemUpgrade, aContent.m_Location, "Removing permanent blueprint because we already have the permanent blueprint") });
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(l_BlueprintInListData.SellPrice.GetItem()), l_BlueprintInListData.SellPrice.Quantity * l_BlueprintActionQty, EventReasons.ItemUpgrade, aContent.m_Location, "Giving currency for permanent blueprints because we already have the permanent") });
            }
        }
    }

    private void OnLoreAdded(DispatchAddItemContent aContent)
    {
        RaceLoreItem l_LoreToAdd = (RaceLoreItem)aContent.m_Item;
        // The new lore item is already counted at this point, so more than one means it was a
        // duplicate; it is removed and refunded at its own sell price.
        if (GetItemQuantityById(l_LoreToAdd.Id) > 1)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(l_LoreToAdd, 1, EventReasons.ItemSold, aContent.m_Location, "Removing lore item because we already have it") });
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(l_LoreToAdd.GetData().SellPrice.GetItem()), l_LoreToAdd.GetData().SellPrice.Quantity, EventReasons.ItemSold, aContent.m_Location, "Giving currency for lore item because we already have it") });
        }
    }

    /// <summary>
    /// Prefers the exact item instance; otherwise it picks an unequipped copy by template id, and
    /// logs an error if neither yields an item.
    /// </summary>
    private void OnItemRemove(CDDispatch aCDDispatch)
    {
        DispatchRemoveItemContent l_Content = ((DispatchRemoveItemContent)aCDDispatch.m_Params[0]);

        if (l_Content != null)
        {
            BaseItem l_RemovedItem = null;

            if (l_Content.m_Item != null)
            {
                l_RemovedItem = l_Content.m_Item;
            }
            else if (l_Content.m_ItemTemplate != null)
            {
                l_RemovedItem = TryGetItem(l_Content.m_ItemTemplate.Id, false);
            }

            if (l_RemovedItem != null)
            {
                RemoveItem(l_RemovedItem, l_Content.m_Quantity);
            }
            else
            {
                Debug.LogError("ERROR :: Impossible to Remove Item from command, item not found in inventory");
            }
        }
        else
        {
            Debug.LogError("ERROR :: Impossible to Remove Item from command, content is null");
        }
    }

    /// <summary>
    /// Creates an empty bucket for an unseen id so callers can index m_ItemIdDict directly
    /// afterwards.
    /// </summary>
    private void CreateItemDictEntry(string aId)
    {
        if (!m_ItemIdDict.ContainsKey(aId))
        {
            m_ItemIdDict[aId] = new List<BaseItem>();
        }
    }

    public List<BaseItem> TryGetItems(EItemCategory aCategory)
    {
        // Category is tested as bit flags: an item matches when it shares any bit with aCategory,
        // so a combined mask returns items of several categories.
        return m_ItemList.FindAll((BaseItem aItem) => { return (aItem.Category & aCategory) != 0; });
    }

    public BaseItem TryGetItemByUniqueId(string aUniqueId)
    {
        // Linear scan of the whole list; returns the first match or null.
        List<BaseItem> matches = m_ItemList.FindAll((BaseItem aX) => { return aX.UniqueId == aUniqueId; });

        return matches.Count > 0 ? matches[0] : null;
    }

    public List<BaseItem> TryGetItems(string aId)
    {
        // Returns the live dictionary list, not a copy, or null for an unknown id.
        return m_ItemIdDict.ContainsKey(aId) ? m_ItemIdDict[aId] : null;
    }

    /// <summary>
    /// With aIncludeEquippedItem false, returns the first container whose EquippedOnItem is null;
    /// when none is found it still returns the first match.
    /// </summary>
    public BaseItem TryGetItem(string aId, bool aIncludeEquippedItem = true)
    {
        List<BaseItem> matches = TryGetItems(aId);

        if (matches == null || matches.Count == 0) return null;

        if (!aIncludeEquippedItem)
        {
            for (int i = 0; i < matches.Count; i++)
            {
                if (matches[i] is BaseContainerEquipable)
                {
                    BaseContainerEquipable l_Container = (BaseContainerEquipable)matches[i];
                    if (l_Container.EquippedOnItem == null)
                        return matches[i];
                }
            }
        }
        return matches[0];
    }

    public int GetItemAvailableQuantityById(string aId)
    {
        BaseItem l_Item = TryGetItem(aId);

        if (l_Item == null)
        {
            return 0;
        }

        return GetItemAvailableQuantity(l_Item);
    }

    /// <summary>
    /// Counts list entries that are not containers equipped on another item; it counts instances,
    /// so a stack counts as one regardless of its Quantity.
    /// </summary>
    public int GetItemAvailableQuantity(BaseItem aItem)
    {
        List<BaseItem> l_ItemList = Manager.Inventory.TryGetItems(aItem.GetData().Id);
        int l_ItemQuantity = 0;

        if (l_ItemList == null)
        {
            return l_ItemQuantity;
        }

        for (int i = 0; i < l_ItemList.Count; i++)
        {
            if (l_ItemList[i] is BaseContainerEquipable && ((BaseContainerEquipable)l_ItemList[i]).EquippedOnItem != null)
            {
                continue;
            }

            l_ItemQuantity++;
        }

        return l_ItemQuantity;
    }

    /// <summary>
    /// The id is the second '|'-separated field of the unique id, which narrows the search to one
    /// bucket; a unique id without a '|' throws IndexOutOfRangeException.
    /// </summary>
    public BaseItem GetItemByUniqueId(string aUniqueId)
    {
        string[] l_UniqueIdParsed = aUniqueId.Split('|');
        if (!m_ItemIdDict.ContainsKey(l_UniqueIdParsed[1]))
            return null;

        List<BaseItem> matches = m_ItemIdDict[l_UniqueIdParsed[1]];

        return matches.Find((BaseItem aX) => { return aX.UniqueId == aUniqueId; });
    }

    /// <summary>
    /// Counts instances, or only unequipped containers when aIncludeEquippedItem is false, in which
    /// case non-container items count zero.
    /// </summary>
    public int GetItemQuantityById(string aId, bool aIncludeEquippedItem = true)
    {
        List<BaseItem> matches = TryGetItems(aId);

        if (matches == null || matches.Count == 0) return 0;

        int l_Quantity = 0;

        if (aIncludeEquippedItem)
        {
            l_Quantity = matches.Count;
        }
        else
        {
            foreach (var item in matches)
            {
                BaseContainerEquipable l_Container = item as BaseContainerEquipable;

                if(l_Container != null && l_Container.EquippedOnItem == null)
                {
                    l_Quantity++;
                }
            }
        }
        // For a stackable item the first entry's Quantity is returned instead, whichever way the
        // instances were counted.
        IStackable l_Stackable = matches[0] as IStackable;
        return l_Stackable != null ? l_Stackable.Quantity : l_Quantity;
    }

    /// <summary>
    /// True when every lot's quantity is owned; an empty argument list returns true.
    /// </summary>
    public bool HasItemLotConfigs(params TemplateItemLot[] aItemLotConfigs)
    {
        for (int i = 0; i < aItemLotConfigs.Length; i++)
        {
            int l_ItemQuantity = GetItemQuantityById(aItemLotConfigs[i].TemplateId.Id);
            if (l_ItemQuantity < aItemLotConfigs[i].Quantity)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A blueprint counts as a duplicate only if a permanent blueprint for the same recipe is
    /// already owned; owned consumables never make it one.
    /// </summary>
    public bool IsBlueprintDupe(TBlueprint aBlueprint)
    {
        string l_RecipeId = TemplateConfig.GetProduction(aBlueprint.Production.Id).RecipeTemplate.Id;

        List<BaseItem> l_BlueprintList = Manager.Inventory.TryGetItems(EItemCategory.Blueprint);

        for (int i = 0; i < l_BlueprintList.Count; i++)
        {
            DBlueprint l_Blueprint = l_BlueprintList[i].GetData<DBlueprint>();

            if (l_Blueprint.GetRecipe().Id != l_RecipeId)
            {
                continue;
            }

            if (l_Blueprint.IsPermanent)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsLoreDupe(TLore aLore)
    {
        // Checked before adding, so one copy already counts as a duplicate, while OnLoreAdded,
        // running after the add, needs more than one.
        return GetItemQuantityById(aLore.Id) >= 1;
    }

    /// <summary>
    /// The removal is broadcast before the rewards, and each reward quantity is rounded up, so 2.3
    /// gives 3.
    /// </summary>
    private void DismantleItem(BaseContainerEquipable aItem)
    {
        List<TemplateItemLot> itemDismantleResult = GetDismantleResult(aItem);

        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(aItem, 1, EventReasons.ItemSold, Manager.EventTracking.GetCurrentLocation(), "Item dismantled") });

        for (int i = 0; i < itemDismantleResult.Count; i++)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Create(itemDismantleResult[i].TemplateId.Id), Mathf.CeilToInt(itemDismantleResult[i].Quantity), EventReasons.ItemSold, string.Empty, "Item received from dismantling") });
        }
    }

    public List<TemplateItemLot> GetDismantleResult(BaseContainerEquipable aItem)
    {
        List<TemplateItemLot> itemDismantleResult = new List<TemplateItemLot>();

        // Results come from the container's dismantle recipe; each result is read through its
        // stackable template's TemplateId.
        TRecipe l_RecipeResult = TemplateConfig.GetRecipe(aItem.GetData<DContainer>().DismantleRecipeId);

        for (int i = 0; i < l_RecipeResult.DismantleResult.Count; i++)
        {
            TItem l_ItemTemplate = TemplateConfig.GetItem(l_RecipeResult.DismantleResult[i].TemplateId.Id);
            TStackable l_StackableItemTemplate = l_ItemTemplate as TStackable;
            
            // Shuttles give no soft currency when dismantled; all other results are kept.
            if (aItem is Shuttle && l_ItemTemplate.Category == EItemCategory.SoftCurrency)
            {
                continue;
            }

            TemplateItemLot l_ItemDismantleResult = new TemplateItemLot(l_StackableItemTemplate.TemplateId, l_RecipeResult.DismantleResult[i].Quantity);
            itemDismantleResult.Add(l_ItemDismantleResult);
        }

        return itemDismantleResult;
    }

    private void EquipItem(BaseContainerEquipable aContainer, BaseContainerEquipable aItemToEquip, int aIndex)
    {
        // AllowedCategory is a flag mask; an item whose category shares no bit with it is rejected
        // with a log and left unequipped.
        if ((aContainer.EquippedItemArray[aIndex].AllowedCategory & aItemToEquip.Category) == 0)
        {
            Debug.LogError("Trying to Equip an item of type " + aItemToEquip.Category + " while allowed category = " + aContainer.EquippedItemArray[aIndex].AllowedCategory);
            return;
        }

        aContainer.Equip(aItemToEquip, aIndex);
    }

    private void OnUnequip(CDDispatch aCDDispatch)
    {
        // The second param is either the equipped item itself or a slot index; anything that is
        // not a container is cast to int.
        var l_BaseContainerList = aCDDispatch.m_Params[1] as BaseContainerEquipable;

        if (l_BaseContainerList != null)
        {
            UnequipItem((BaseContainerEquipable)aCDDispatch.m_Params[0], l_BaseContainerList);
        }
        else
        {
            UnequipItem((BaseContainerEquipable)aCDDispatch.m_Params[0], (int)aCDDispatch.m_Params[1]);
        }
    }

    private void UnequipItem(BaseContainerEquipable aItemEquipped, int aIndex)
    {
        aItemEquipped.Unequip(aIndex);
    }

    /// <summary>
    /// Only the first slot holding that item is cleared; if no slot holds it nothing happens.
    /// </summary>
    private void UnequipItem(BaseContainerEquipable aItemEquipped, BaseContainerEquipable aEquipable)
    {
        for (int i = 0; i < aItemEquipped.SlotQty; i++)
        {
            if (aItemEquipped.EquippedItemArray[i].Item == aEquipable)
            {
                UnequipItem(aItemEquipped, i);
                break;
            }
        }
    }

    /// <summary>
    /// Adds to both views so they stay in step, then lets the item react through OnInventoryAdd.
    /// </summary>
    public void AddItem(BaseItem aItem)
    {
        CreateItemDictEntry(aItem.Id);
        m_ItemIdDict[aItem.Id].Add(aItem);
        m_ItemList.Add(aItem);

        // Trigger item OnInventoryAdd
        aItem.OnInventoryAdd();
    }

    /// <summary>
    /// Stackability is read from the item data's class type, not from the instance.
    /// </summary>
    public void AddItem(BaseItem aItem, int aQuantity)
    {
        // If item is a stackable, add N to item quantity.
        bool l_IsStackable = typeof(IStackable).IsAssignableFrom(aItem.GetData().ClassTypeReference.Type);
        if (l_IsStackable)
        {
            // Merges into an existing stack of the same id; the incoming item is then discarded,
            // not added.
            IStackable l_StackableItem = TryGetItem(aItem.Id, true) as IStackable;
            if (l_StackableItem == null)
            {
                l_StackableItem = aItem as IStackable;
                // A new stack is the incoming item itself, capped at Max, so 150 with a Max of 100
                // stores 100 and drops the rest.
                l_StackableItem.Quantity = Mathf.Min(aQuantity, l_StackableItem.Max);
                AddItem(aItem);
            }
            else
            {
                // With Max 100, a stack of 90 plus 20 becomes 100.
                l_StackableItem.Quantity = Mathf.Min(l_StackableItem.Quantity + aQuantity, l_StackableItem.Max);
            }
        }


        // Not Stackable
        else
        {
            AddItem(aItem);
            // The given instance counts as the first, so a quantity of 3 adds it plus two freshly
            // created copies.
            for (int i = 0; i < aQuantity - 1; i++)
            {
                AddItem(Create(aItem.Id));
            }
        }
    }

    /// <summary>
    /// Stackables only lose quantity and stay in both collections at zero; other items lose whole
    /// instances.
    /// </summary>
    public void RemoveItem(BaseItem aItem, int aQuantity)
    {
        // If item is stackable, subtract N to item quantity.
        IStackable l_Stackable = aItem as IStackable;
        if (l_Stackable != null)
        {
            l_Stackable.Quantity -= aQuantity;
            // S'assurer que la quantite restante ne soit pas negative.
            if (l_Stackable.Quantity < 0) l_Stackable.Quantity = 0;
        }

        // If item is not stackable, remove N number of instances from inventory.
        else
        {
            // The given instance goes first, matched by UniqueId in both views.
            aItem.OnInventoryRemove();
            m_ItemIdDict[aItem.Id].RemoveAll((BaseItem aX) => { return aX.UniqueId == aItem.UniqueId; });
            m_ItemList.RemoveAll((BaseItem aX) => { return aX.UniqueId == aItem.UniqueId; });

            aQuantity--;

            // Live dictionary list, so each removal below shrinks it and moves lastIndex down.
            List<BaseItem> itemsOfId = TryGetItems(aItem.Id);

            // Further copies are taken from the end of the id list; asking for 3 with 5 owned
            // removes the given one and the last two, and the loop stops early if copies run out.
            while (aQuantity > 0 && itemsOfId.Count > 0)
            {
                int lastIndex = itemsOfId.Count - 1;
                BaseItem item = itemsOfId[lastIndex];

                item.OnInventoryRemove();
                m_ItemIdDict[item.Id].RemoveAll((BaseItem aX) => { return aX.UniqueId == item.UniqueId; });
                m_ItemList.RemoveAll((BaseItem aX) => { return aX.UniqueId == item.UniqueId; });

                aQuantity--;
            }
        }
    }

    /// <summary>
    /// Rebuilds the id dictionary from m_ItemList, restoring the invariant that both views hold the
    /// same items.
    /// </summary>
    private void SynchronizeDictionnary()
    {
        m_ItemIdDict.Clear();
        for (int i = 0; i < m_ItemList.Count; i++)
        {
            BaseItem l_Item = m_ItemList[i];
            CreateItemDictEntry(l_Item.Id);
            m_ItemIdDict[l_Item.Id].Add(l_Item);
        }
    }

    #region GameState

    public void OnGameStateSaved(ref GameState aGameState)
    {
        // Saves a new list of the same item objects, so later adds and removes do not change the
        // saved list itself.
        aGameState.m_ItemList = new List<BaseItem>(m_ItemList);
    }

    public void OnGameStateLoaded(ref GameState aGameState)
    {
        // Adopts the loaded list directly, then rebuilds the dictionary before items run
        // OnSaveLoaded.
        m_ItemList = aGameState.m_ItemList;
        SynchronizeDictionnary();

        for (int i = 0; i < m_ItemList.Count; i++)
        {
            m_ItemList[i].OnSaveLoaded();
        }
    }
    #endregion

    #region Cheat
    /// <summary>
    /// Grants currencies, resources and blueprints, then one of each equipment and race lore
    /// template, all through ITEM_ADD commands.
    /// </summary>
    [Allalor.Igloo.CheatManager.Cheat("~Util", "Full Inventory")]
    static void FullInventory()
    {
        AddSoftCurrency(9999999);
        AddHardCurrency(9999999);

        AddLotOfResources();
        UnlockAllBlueprints();

        List<TItem> l_ItemsEquipment = Manager.ConfigModule.GetTemplatesByCategory(EItemCategory.Equipment);
        l_ItemsEquipment.AddRange(Manager.ConfigModule.GetTemplatesByCategory(EItemCategory.RaceLore));
        for (int i = 0; i < l_ItemsEquipment.Count; i++)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(l_ItemsEquipment[i]), 1, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
        }
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Add Soft Currency")]
    static void AddSoftCurrency(int aAmount)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(TemplateConfig.GlobalConfig().SoftCurrency.Id), aAmount, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Remove Soft Currency")]
    static void RemoveSoftCurrency(int aAmount)
    {
        // Removes from whichever item TryGetItem returns for the soft currency id.
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(Manager.Inventory.TryGetItem(TemplateConfig.GlobalConfig().SoftCurrency.Id), aAmount, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Add Hard Currency")]
    static void AddHardCurrency(int aAmount)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(TemplateConfig.GlobalConfig().HardCurrency.Id), aAmount, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Remove Hard Currency")]
    static void RemoveHardCurrency(int aAmount)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(Manager.Inventory.TryGetItem(TemplateConfig.GlobalConfig().HardCurrency.Id), aAmount, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Add 10000 of all resources")]
    static void AddLotOfResources()
    {
        List<TItem> l_Resources = Manager.ConfigModule.GetTemplatesByCategory(EItemCategory.Resource);
        for (int i = 0; i < l_Resources.Count; i++)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(l_Resources[i]), 10000, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
        }
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Unlocks All Blueprints")]
    static void UnlockAllBlueprints()
    {
        List<TItem> l_Blueprint = Manager.ConfigModule.GetTemplatesByCategory(EItemCategory.Blueprint);
        for (int i = 0; i < l_Blueprint.Count; i++)
        {
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(l_Blueprint[i]), 1, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
        }
    }

    /// <summary>
    /// The attribute's object array supplies the default arguments shown in the cheat console.
    /// </summary>
    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Add of a single item", new object[] { "EQUIPMENT_Gear006", 10 })]
    static void AddAnItem(string aResId, int aQty)
    {
        TItem l_Item = TemplateConfig.GetItem(aResId);
        bool l_Stackable = typeof(IStackable).IsAssignableFrom(l_Item.ClassTypeReference.Type);

        // Stackables are sent as one command carrying the full quantity; other items are sent one
        // command per copy.
        if (l_Stackable)
        {
            BaseItem l_ItemToGive = Manager.Inventory.Create(l_Item);
            ((IStackable)l_ItemToGive).Quantity = aQty;
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(l_Item), aQty, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
        }
        else
        {
            for (int i = 0; i < aQty; ++i)
            {
                BaseItem l_ItemToGive = Manager.Inventory.Create(l_Item);
                if (l_ItemToGive is Agent)
                {
                    (l_ItemToGive as Agent).RollAgentTier(ERollRarityMethod.Normal);
                }
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(l_ItemToGive, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
            }
        }
    }
    [Allalor.Igloo.CheatManager.Cheat("~Util", "Make me rich")]
    static void MakeMeRich()
    {
        AddSoftCurrency(99999999);
        AddHardCurrency(99999999);

        List<TItem> l_Resources = Manager.ConfigModule.GetTemplatesByCategory(EItemCategory.Resource);
        for (int i = 0; i < l_Resources.Count; i++)
        {
            // Resource quantity is passed as a float here, which OnItemAddCommand truncates to
            // int.
            Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(l_Resources[i]), 9.999999E6f, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
        }
    }

    [Allalor.Igloo.CheatManager.Cheat("~Util", "Make me poor")]
    static void MakeMePoor()
    {
        // Removes the full owned amount of each currency and of every owned resource.
        RemoveSoftCurrency(Manager.Inventory.GetItemQuantityById(TemplateConfig.GetSoftCurrency().Id));
        RemoveHardCurrency(Manager.Inventory.GetItemQuantityById(TemplateConfig.GetHardCurrency().Id));

        List<TItem> l_Resources = Manager.ConfigModule.GetTemplatesByCategory(EItemCategory.Resource);
        for (int i = 0; i < l_Resources.Count; i++)
        {
            int l_Quantity = Manager.Inventory.GetItemQuantityById(l_Resources[i].Id);
            if (l_Quantity > 0)
            {
                Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(Manager.Inventory.TryGetItem(l_Resources[i].Id), l_Quantity, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
            }
        }
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Add resource", new object[] { "RESOURCE_", 0 })]
    static void AddResource(string aResourceId, int aQuantity)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_ADD, new object[] { new DispatchAddItemContent(Manager.Inventory.Create(aResourceId), aQuantity, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
    }

    /// <summary>
    /// Removes from whichever item TryGetItem returns for the given id.
    /// </summary>
    [Allalor.Igloo.CheatManager.Cheat("Inventory", "Remove resource", new object[] { "RESOURCE_", 0 })]
    static void RemoveResource(string aResourceId, int aQuantity)
    {
        Manager.CDCore.BroadcastCommand(CDDispatchId.ITEM_REMOVE, new object[] { new DispatchRemoveItemContent(Manager.Inventory.TryGetItem(aResourceId), aQuantity, EventReasons.BonusFeatures, "Cheat Console", "From a cheat") });
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "All Shuttle lose 20 energy")]
    static void BreakAllShuttle()
    {
        List<BaseItem> l_AllShuttle = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
        for (int i = 0; i < l_AllShuttle.Count; i++)
        {
            ((Shuttle)l_AllShuttle[i]).ChangeEnergy(-20);
        }
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "All Shuttle lose 1 energy")]
    static void RemoveOneEnergyAllShuttle()
    {
        List<BaseItem> l_AllShuttle = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
        for (int i = 0; i < l_AllShuttle.Count; i++)
        {
            ((Shuttle)l_AllShuttle[i]).ChangeEnergy(-1);
        }
    }

    /// <summary>
    /// Registered under two cheat menus by the two attributes.
    /// </summary>
    [Allalor.Igloo.CheatManager.Cheat("~Util", "All Shuttle gain 20 energy")]
    [Allalor.Igloo.CheatManager.Cheat("Inventory", "All Shuttle gain 20 energy")]
    static void RepairAllShuttle()
    {
        List<BaseItem> l_AllShuttle = Manager.Inventory.TryGetItems(EItemCategory.Shuttle);
        for (int i = 0; i < l_AllShuttle.Count; i++)
        {
            ((Shuttle)l_AllShuttle[i]).ChangeEnergy(20);
        }
    }

    [Allalor.Igloo.CheatManager.Cheat("Inventory", "All Shuttle gain 1 energy")]
    static void GainOneEneryAllShuttle()
    {
        // Instead of changing shuttles directly, runs every pending RegenEnergyAction immediately.
        List<BaseTimedAction> l_TimedAction = Manager.TimedAction.FindAll(aX => aX is RegenEnergyAction);
        for (int i = 0; i < l_TimedAction.Count; i++)
        {
            l_TimedAction[i].ExecuteNow();
        }
    }

    #endregion
}
