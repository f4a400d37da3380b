/*
 * Switches between named UI panels. Each Menu keeps an open flag that mirrors its active state.
 * MenuManager opens one menu by name or by reference and closes the rest, and it remembers a
 * closed menu so LoadPrev can reopen it.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    /// <summary>
    /// This field hides Object.name, so menus match on this serialized string, not on the
    /// GameObject's name.
    /// </summary>
    public string name;

    public bool open;

    public void Open()
    {
        open = true;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        open = false;
        gameObject.SetActive(false);
    }
}

public class MenuManager : MonoBehaviour
{
    public static MenuManager Instance;

    Menu prev;

    [SerializeField] Menu[] menus;

    void Awake()
    {
        Instance = this;
    }

    public void OpenMenu(string menuName)
    {
        for (int i = 0; i < menus.Length; i++)
        {
            // Menus are compared by the name field. If none matches, every open menu is still
            // closed.
            if (menus[i].name == menuName)
            {
                menus[i].Open();
            }
            else if (menus[i].open)
            {
                menus[i].Close();
                // If several menus were open, prev ends up as the last one closed in array order.
                prev = menus[i];
            }
        }
    }

    void CloseMenu(Menu menu)
    {
        menu.Close();
    }

    /// <summary>
    /// This overload does not update prev, so calling LoadPrev twice reopens the same menu.
    /// </summary>
    public void OpenMenu(Menu menu)
    {
        for (int i = 0; i < menus.Length; i++)
        {
            if (menus[i].open)
                menus[i].Close();
        }
        menu.Open();
    }

    public void LoadPrev()
    {
        if(prev != null)
            OpenMenu(prev);
    }
}
