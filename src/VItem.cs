/*
 * Component for pooled prefab instances: it caches, per descendant, the RectTransform, Image, Text
 * and Button chosen by its flags and hands them out by object name. isActive follows OnEnable and
 * OnDisable, and its changes stamp lastUseTime, which VPool reads to find idle items. DestroyItem
 * publishes on the static destroyEvent so VPool can drop the item from its pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine.UI;

public class VItem : MonoBehaviour {
    [Header("Настройки")]
    public string nameItem; // название объекта
    public bool isTakeRect = true;
    public bool isTakeImage;
    public bool isTakeText;
    public bool isTakeBtn;
    [HideInInspector]
    public int numberTypeItem; // Номер варианта использования
    public bool isFixed;  // фиксированный объект
    public bool isUseScreenControl;// Использется контроллер экрана
    public bool isNotDestroy; //Не уничтожать на удаляя из пула
    [Header("Парметры")]
    public BoolReactiveProperty isActive;// Активен
    public bool isEngaged; // Занят
    [HideInInspector]
    public float lastUseTime;// время последнего использования
    [Header("Ресурсы")]
    public List<Res> res;// ресурсы объекта
    /// <summary>
    /// Shared by every item; subscribers receive the item that called DestroyItem.
    /// </summary>
    public static Subject<VItem> destroyEvent = new Subject<VItem>();


   

    private void Awake()
    {
        // A BoolReactiveProperty emits its value on subscribe, so the subscription below sets
        // lastUseTime once here. After that, both enabling and disabling update it. isNotDestroy
        // is checked at each change, so items flagged that way keep their old time.
        TakeRes(); //берет ресурсы со всех объектов элемента 
        //сохраняет время последнего использования объекта
        isActive.Where(b => isNotDestroy == false).Subscribe(_ => { lastUseTime = Time.time; }).AddTo(this); 
    }
   //берет ресурсы со всех объектов элемента 
    public void TakeRes()
    {
        // The list is rebuilt from scratch on each call. Each transform, including this one under
        // the name "self", yields one entry when any flag is set, with null for components not
        // taken or absent. If no flag is set the list stays empty, so the getters call this again
        // on every request.
        res.Clear();
        // The true argument includes inactive descendants, so parts hidden at the moment are still
        // cached.
        var ls = GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < ls.Length; i++)
        {
            RectTransform r = null;
            Image img = null;
            Text t = null;
            Button b = null;
            if(isTakeRect)
                r= ls[i].GetComponent<RectTransform>();
            if(isTakeImage)
                img= ls[i].GetComponent<Image>();
            if(isTakeText)
                t= ls[i].GetComponent<Text>();
            if(isTakeBtn)
                b= ls[i].GetComponent<Button>();
            if (isTakeRect || isTakeImage || isTakeText || isTakeBtn)
                res.Add(new Res(ls[i].gameObject==gameObject ? "self" : ls[i].name,r,img,t,b));   
        }
    }
    //Вкл.
    private void OnEnable()

    {
        // VPool's GetItem treats an item whose isActive is false as free to hand out.
        isActive.Value = true;
    }
    //выкл.
    private void OnDisable()
    {
        isActive.Value = false;

    }
    //уничтожить объект
    public void DestroyItem()
    {
        // Listeners run before the Destroy call. Destroy(this) removes only this component, while
        // VPool's handler takes the item out of its pool and destroys the whole GameObject.
        destroyEvent.OnNext(this);
        Destroy(this);

    }

    //Ресурсы объекта, подьем нужного нам ресурса объекта
   
    #region Подьем нужного нам ресурса из объекта

    public RectTransform GetRect(string nameObject = "self")
    {
        // The cache is filled lazily, and the first entry with a matching name wins. Two
        // descendants with the same name therefore resolve to the earlier one in hierarchy order.
        // A missing name or a missing component logs a message and returns null. GetImage, GetText
        // and GetBtn follow the same steps.
        if (res.Count == 0) TakeRes();
        var childRes = res.FirstOrDefault(x => x.nameObject == nameObject);
        if (childRes == null)
        {
            Debug.Log("Не найден объект <color=#ff4444><b>"+nameObject+"</b></color>");
            return null;
        }
            
        if (childRes.rect == null)
        {
            Debug.Log("Не найден <color=#ffff44>RectTransform</color> у объекта <color=#ff4444><b>"+nameObject+"</b></color>");
            return null;
        }

        return childRes.rect;
    }

    public Image GetImage(string nameObject = "self")
    {
        if (res.Count == 0) TakeRes();
        var childRes = res.FirstOrDefault(x => x.nameObject == nameObject);
        if (childRes == null)
        {
            Debug.Log("Не найден объект <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        if (childRes.image == null)
        {
            Debug.Log("Не найден <color=#ffff44>Image</color> у объекта <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        return childRes.image;
    }

    public Text GetText(string nameObject = "self")
    {
        if (res.Count == 0) TakeRes();
        var childRes = res.FirstOrDefault(x => x.nameObject == nameObject);
        if (childRes == null)
        {
            Debug.Log("Не найден объект <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        if (childRes.txt == null)
        {
            Debug.Log("Не найден <color=#ffff44>Text</color> у объекта <color=#ff4444><b>"+nameObject+"</b></color>");
            return null;
        }

        return childRes.txt;
    }

    public Button GetBtn(string nameObject = "self")
    {
        if (res.Count == 0) TakeRes();
        var childRes = res.FirstOrDefault(x => x.nameObject == nameObject);
        if (childRes == null)
        {
            Debug.Log("Не найден объект <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        if (childRes.btn == null)
        {
            Debug.Log("Не найден <color=#ffff44>Button</color> у объекта <color=#ff4444><b>" + nameObject + "</b></color>");
            return null;
        }

        return childRes.btn;
    }

    #endregion

    //Ресурсы одного дочернего объекта
    [System.Serializable]
    public class Res
    {
        public string nameObject;
        public RectTransform rect;
        public Image image;
        public Text txt;
        public Button btn;

        /// <summary>
        /// Holds one descendant's components, with null for any that were not collected.
        /// </summary>
        public Res(string nameObject, RectTransform rect, Image image, Text txt, Button btn)
        {
            this.nameObject = nameObject;
            this.rect = rect;
            this.image = image;
            this.txt = txt;
            this.btn = btn;
        }
    }

}
