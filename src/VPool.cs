/*
 * Named object pools shared through a static list: GetItem hands out an inactive VItem or
 * instantiates a new one, and RemoveItem drops an item and destroys it. VItem.destroyEvent routes
 * DestroyItem calls to RemoveItem. When timeAutoClearPool is above zero, a check every ten seconds
 * destroys items that have been inactive and unused for at least that long. Awake fills poolList,
 * so it must run before any static call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class VPool : MonoBehaviour
{
    [Header("Настройки")]
    public float timeAutoClearPool; // Время через которое уничтожаются объекты не использующиеся темже более 
    public List<Pool> poolSetupList;// Список элементов пула для заполнения при инициализации
    public static List<Pool> poolList;// Список элементов пула
    //Инициализация
    private void Awake()
    {
        // The list is copied, but it holds the same Pool objects as the inspector list, so their
        // items lists are shared.
        poolList = new List<Pool>(poolSetupList);
        VItem.destroyEvent.Subscribe(x=>
        {
            RemoveItem(x);
        }).AddTo(this);
        if(timeAutoClearPool>0)
        Observable.Interval(TimeSpan.FromSeconds(10.00f)).Subscribe(_ => ClearNotUseItemPool()).AddTo(this);
    }
    //добавляем объект в пул
    static VItem AddItem(Pool pool)
    {
        var obj = Instantiate(pool.prefab, pool.parent);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        var itm = obj.GetComponent<VItem>();
        // The pool name is stored on the item because RemoveItem uses it to find the pool.
        itm.nameItem = pool.name;
        pool.items.Add(itm);
        return itm;
    }
    //достаем элемент из пула
    //Сам поставит его на сцену
    public static VItem GetItem(string namePool, bool enable = true)
    {
        var pool = poolList.FirstOrDefault(x => x.name == namePool);
        if (pool == null)
        {
            return null;
        }
        // Availability is judged by isActive, not by whether the GameObject is active in the
        // hierarchy.
        var itm = pool.items.FirstOrDefault(x => x.isActive.Value == false);
        if (itm != null)
        {
            // Moving it last among its siblings draws it above them in UI layouts.
            itm.transform.SetAsLastSibling();
            if (enable)
            {
                itm.gameObject.SetActive(true);
            }
            else
            {
                // Marking it active without enabling the object reserves it, so the next GetItem
                // call will not return it.
                itm.isActive.Value = true;
            }
            return itm;
        }
        itm = AddItem(pool);
        itm.gameObject.SetActive(enable);
        if (!enable) itm.isActive.Value = true;
        return itm;
    }
    // уничтожение элемента
    public static void RemoveItem(VItem itm, bool isDestroy=true)
    {
        var pool = poolList.FirstOrDefault(x => x.name == itm.nameItem);
        if (pool == null)
        {
            return;
        }
        pool.items.Remove(itm);
        if (isDestroy) Destroy(itm.gameObject);

    }

    public void ClearNotUseItemPool()
    {
        var time = Time.time;
        // Removing from pool.items while iterating it would throw, so matches are collected first
        // and removed afterwards.
        List<VItem> clearItem=new List<VItem>();
        foreach (var pool in poolList)
        {
            foreach (var vItem in pool.items)
            {
                if (!vItem.gameObject.activeInHierarchy)
                {
                    // With a setting of 30 seconds, an item disabled at time 100 is removed by the
                    // first check at or after 130.
                    if (time - vItem.lastUseTime >= timeAutoClearPool)
                    {
                        if (!vItem.isNotDestroy)
                            clearItem.Add(vItem);
                    }
                }
            }
        }
        foreach (var itm in clearItem)
        {
            RemoveItem(itm);
        }
    }

    [System.Serializable]
    public class Pool
    {
        public string name;
        public GameObject prefab;
        public Transform parent;
        public List<VItem> items;

    }
}
