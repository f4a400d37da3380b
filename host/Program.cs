// The start, in the engine's place: loads scene 0, then turns each input line into a player's action and a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// Scene builders go in by index: Lobby becomes scene 0 and Arena scene 1, the numbers LoadScene
// and LoadLevel take.
SceneManager.scenes.AddRange(Scenes.all);
SceneManager.LoadScene(0);
Engine.Step();
// Every line, even one that fails or is blank, is followed by a frame from the loop's step clause;
// the end of input stops the program.
for (string sLine; (sLine = Console.ReadLine()) != null; Engine.Step())
    try
    {
        Run(sLine.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }
    catch (Exception e)
    {
        // Methods reached by reflection wrap their errors, so the inner message is shown when
        // there is one; the loop then carries on.
        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
    }

static void Run(string[] w)
{
    PointerEventData pointer = new PointerEventData { pointerId = -1, position = Input.mousePosition };
    switch (w.FirstOrDefault())
    {
        case null:
            break;
        case "step":
            // The loop adds one frame after every command, so "step 5" runs 4 here for 5 in all,
            // and a bare "step" gives just the loop's one.
            Engine.Step(w.Length > 1 ? int.Parse(w[1]) - 1 : 0);
            break;
        case "hold":
        case "release":
            Input.buttons[int.Parse(w[1])] = w[0] == "hold";
            break;
        case "pointer" when w[1] == "up":
            // Every live handler gets the release, wherever the pointer is, with the position of
            // the last down or move.
            Engine.Live<IPointerUpHandler>().ForEach(h => h.OnPointerUp(pointer));
            break;
        case "pointer" when w[1] == "down" || w[1] == "move":
            pointer.position = Input.mousePosition = new Vector3(float.Parse(w[2]), float.Parse(w[3]), 0);
            if (w[1] == "down")
                Engine.Live<IPointerDownHandler>().ForEach(h => h.OnPointerDown(pointer));
            break;
        case "type":
            Find(w[1]).First().GetComponent<TMP_InputField>().text = string.Join(' ', w.Skip(2));
            break;
        case "click":
            // OrderBy is stable and false sorts first, so an active match wins and, among equals,
            // the object made earliest.
            Click(Find(w[1]).OrderBy(g => !g.activeInHierarchy).First(), w[2], w.Length > 3 ? string.Join(' ', w.Skip(3)) : null);
            break;
        case "show" when w.Length == 1:
            Console.WriteLine(string.Join(' ', Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.name)));
            break;
        case "show":
            foreach (GameObject g in Find(w[1]))
            {
                Console.WriteLine($"{g.name} {(g.activeInHierarchy ? "active" : "inactive")} {g.transform.position} facing {g.transform.forward}");
                // Skip(1) leaves out the Transform, which every GameObject attaches first; only
                // public fields are printed.
                foreach (Component c in g.m_lstComponents.Skip(1))
                    Console.WriteLine($"  {c.GetType().Name}: " + string.Join(' ', c.GetType().GetFields().Select(f => f.Name + "=" + Text(f.GetValue(c)))));
            }
            break;
        default:
            Console.WriteLine("unknown command: " + string.Join(' ', w));
            break;
    }
}

// The objects of that name or with a component of that type.
static List<GameObject> Find(string sName)
{
    // A word matches an object's name or the short type name of any of its components; no match
    // throws, which the loop prints.
    List<GameObject> lstFound = Engine.objects.Where(g => g.name == sName || g.m_lstComponents.Any(c => c.GetType().Name == sName)).ToList();
    return lstFound.Count > 0 ? lstFound : throw new ArgumentException("no object " + sName);
}

// Calls a public method of the object, its argument converted, as a button wired in the scene would.
static void Click(GameObject g, string sMethod, string sArg)
{
    // The first component, in attachment order, with a public method of that name is called: one
    // taking nothing when no argument is given, or one IConvertible parameter when one is, the
    // word converted, as "3" to the int 3.
    foreach (Component c in g.m_lstComponents)
        foreach (MethodInfo method in c.GetType().GetMethods().Where(m => m.Name == sMethod && m.GetParameters().Length == (sArg == null ? 0 : 1)
            && m.GetParameters().All(p => typeof(IConvertible).IsAssignableFrom(p.ParameterType))))
        {
            method.Invoke(c, method.GetParameters().Select(p => Convert.ChangeType(sArg, p.ParameterType)).ToArray());
            return;
        }
    Console.WriteLine($"no method {sMethod} on {g.name}");
}

static string Text(object value) => value is IList lst ? "[" + string.Join(", ", lst.Cast<object>().Select(Text)) + "]" : value?.ToString() ?? "null";
