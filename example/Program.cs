// The start: plays the engine's part for the scripts in src/. It builds the scene, calls each
// script's Start, turns typed lines into the user's clicks and edits, and prints the screen.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

Engine engine = new Engine();
String line;
while ((line = Console.ReadLine()) != null)
{
    engine.run_line(line);
}

public class Engine
{
    // What each public field of the scripts is wired to, by field name: a GameObject or a component.
    public Dictionary<String, UnityEngine.Object> wired = new Dictionary<String, UnityEngine.Object>();
    public App_Script app;

    // Loads the scene: Script_Holder carrying both scripts, and one object a field, named after it.
    public Engine()
    {
        SceneManager.LoadScene("Main");
        GameObject script_holder = new GameObject { name = "Script_Holder" };
        app = script_holder.AddComponent<App_Script>();
        MonoBehaviour[] scripts = { app, script_holder.AddComponent<Genetic_Process_Script>() };
        foreach (MonoBehaviour script in scripts)
        {
            foreach (FieldInfo field in script.GetType().GetFields())
            {
                if (field.FieldType != typeof(GameObject) && !field.FieldType.IsSubclassOf(typeof(Component)))
                {
                    continue;
                }
                if (!wired.ContainsKey(field.Name))
                {
                    GameObject wired_object = new GameObject { name = field.Name };
                    wired[field.Name] = field.FieldType == typeof(GameObject) ? wired_object : wired_object.AddComponent(field.FieldType);
                }
                field.SetValue(script, wired[field.Name]);
            }
        }
        ((GameObject)wired["panel_piece"]).AddComponent<Image>();
        foreach (KeyValuePair<String, UnityEngine.Object> pair in wired)
        {
            if (pair.Value is Canvas canvas)
            {
                canvas.enabled = pair.Key == "canvas_starting_window";
            }
        }
        // Controls start where Start's texts and the white piece say they are: the piece
        // scrollbars at 0 (25x25), the sheet's at 1 (600x420), the colour white, a population of 50.
        foreach (String name in new[] { "scrollbar_canvas_sheet_width", "scrollbar_canvas_sheet_height", "slider_RGB_R", "slider_RGB_G", "slider_RGB_B" })
        {
            ((Slider)wired[name]).value = 1;
        }
        ((Slider)wired["slider_population_size"]).value = 50;

        foreach (MonoBehaviour script in scripts)
        {
            script.GetType().GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script, null);
        }
    }

    // "NAME" clicks a button or ends an empty edit; "NAME VALUE" sets a slider or scrollbar, or
    // types into an input field and ends the edit; "show" prints the screen.
    public void run_line(String line)
    {
        String[] words = line.Trim().Split(' ', 2);
        String value = words.Length > 1 ? words[1] : "";
        try
        {
            if (words[0] == "show")
            {
                Console.Write(show());
            }
            else if (wired[words[0]] is Button button)
            {
                button.onClick.Invoke();
            }
            else if (wired[words[0]] is Slider slider)
            {
                slider.value = float.Parse(value);
            }
            else if (wired[words[0]] is InputField field)
            {
                field.text = value;
                field.onEndEdit.Invoke(value);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
    }

    public String show()
    {
        StringBuilder screen = new StringBuilder();
        foreach (KeyValuePair<String, UnityEngine.Object> pair in wired)
        {
            if (pair.Value is Canvas canvas)
            {
                screen.AppendLine(pair.Key + (canvas.enabled ? ": enabled" : ": disabled"));
            }
            else if (pair.Value is Text text)
            {
                screen.AppendLine(pair.Key + ": " + text.text);
            }
            else if (pair.Value is InputField field)
            {
                screen.AppendLine(pair.Key + ": " + field.text);
            }
        }
        screen.AppendLine("panel_warning_and_help: " + (((GameObject)wired["panel_warning_and_help"]).activeSelf ? "shown" : "hidden"));
        foreach (String panel_name in new[] { "panel_sheet", "panel_sheet_process_window" })
        {
            Transform panel = ((GameObject)wired[panel_name]).transform;
            screen.AppendLine(panel_name + ": " + panel.GetComponent<RectTransform>().sizeDelta);
            foreach (GameObject piece in app.list_pieces)
            {
                Vector2? position = position_on(panel, piece);
                if (position == null)
                {
                    continue;
                }
                Color color = piece.GetComponent<Image>().color;
                screen.AppendLine("  piece " + piece.transform.GetChild(0).GetComponent<Text>().text + " at " + position
                    + " size " + piece.GetComponent<RectTransform>().sizeDelta + " colour (" + color.r + ", " + color.g + ", " + color.b + ") "
                    + (piece.activeSelf ? "shown" : "hidden"));
            }
        }
        return screen.ToString();
    }

    // The piece's position relative to the panel, adding up the objects it is nested in, or null
    // when it is not on the panel.
    public static Vector2? position_on(Transform panel, GameObject piece)
    {
        float x = 0, y = 0;
        Transform nested = piece.transform;
        while (nested != panel)
        {
            if (nested == null)
            {
                return null;
            }
            x += nested.localPosition.x;
            y += nested.localPosition.y;
            nested = nested.parent;
        }
        return new Vector2(x, y);
    }
}
