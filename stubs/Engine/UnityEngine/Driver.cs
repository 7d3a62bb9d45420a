// Stand-in for a person at the screen: finds objects by path, clicks, types and reads the screen (used by the console player and the tests).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Driver
    {
        /// <summary>The object at PATH: names from the scene root, '/'-separated; the first active match wins.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Trim('/').Split('/');
            IEnumerable<GameObject> level = Runtime.roots.ToList();
            GameObject found = null;
            foreach (var part in parts)
            {
                var matches = level.Where(g => !g.destroyed && g.name == part).ToList();
                found = matches.FirstOrDefault(g => g.activeInHierarchy) ?? matches.FirstOrDefault();
                if (found == null) return null;
                level = found.transform.children.Select(c => c.gameObject);
            }
            return found;
        }

        static GameObject Need(string path) => Find(path) ?? throw new ArgumentException("no object " + path);

        /// <summary>A left or right click: the object's IPointerClickHandlers, else its Button when active and interactable.</summary>
        public static void Click(string path, bool right = false)
        {
            var go = Need(path);
            if (!go.activeInHierarchy) { Debug.Log("[player] " + path + " is not active"); return; }
            var handlers = go.GetComponents<IPointerClickHandler>();
            if (handlers.Length > 0)
            {
                var data = new PointerEventData { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
                foreach (var h in handlers)
                    try { h.OnPointerClick(data); } catch (Exception e) { Debug.LogException(e); }
                return;
            }
            var b = go.GetComponent<UI.Button>();
            if (b == null || right) return;
            if (!b.interactable || !b.isActiveAndEnabled) { Debug.Log("[player] " + path + " is not interactable"); return; }
            b.onClick.Invoke();
        }

        public static void Type(string path, string text) => Need(path).GetComponent<TMPro.TMP_InputField>().text = text;

        /// <summary>The text an object shows (text or input field), or null.</summary>
        public static string Text(string path)
        {
            var go = Find(path);
            if (go == null) return null;
            return go.GetComponent<TMPro.TMP_Text>()?.text ?? go.GetComponent<TMPro.TMP_InputField>()?.text ?? go.GetComponent<UI.Text>()?.text;
        }

        /// <summary>The screen: the active objects under PATH with their texts, sprites and button states.</summary>
        public static string Show(string path = null)
        {
            var sb = new StringBuilder();
            void Walk(GameObject g, int depth)
            {
                if (!g.activeInHierarchy) return;
                sb.Append(new string(' ', depth * 2)).Append(g.name);
                var t = g.transform;
                if (t.localScale.x == 0 && t.localScale.y == 0) sb.Append(" [scale 0]");
                foreach (var c in g.components)
                {
                    switch (c)
                    {
                        case TMPro.TMP_Text x: sb.Append(" text=\"").Append(x.text).Append('"'); break;
                        case TMPro.TMP_InputField x: sb.Append(" input=\"").Append(x.text).Append('"'); break;
                        case UI.Text x: sb.Append(" text=\"").Append(x.text).Append('"'); break;
                        case UI.Image x when x.sprite != null: sb.Append(" sprite=").Append(x.sprite.name); break;
                        case UI.RawImage x when x.texture != null: sb.Append(" texture=").Append(x.texture.name); break;
                        case UI.Button x: sb.Append(x.interactable ? " [button]" : " [button disabled]"); break;
                        case Animator x when x.parameters.Count > 0: sb.Append(" anim{").Append(string.Join(",", x.parameters.Where(p => !(p.Value is bool b) || b).Select(p => p.Key + "=" + p.Value))).Append('}'); break;
                    }
                }
                sb.Append('\n');
                foreach (var ch in t.children.ToList()) Walk(ch.gameObject, depth + 1);
            }
            if (path == null) foreach (var r in Runtime.roots.ToList()) Walk(r, 0);
            else Walk(Need(path), 0);
            return sb.ToString();
        }

        /// <summary>Runs frames for the given seconds at about 30 a second.</summary>
        public static void Wait(float seconds)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            do { Runtime.Step(); System.Threading.Thread.Sleep(33); } while (DateTime.UtcNow < until && !Runtime.QuitRequested);
        }

        /// <summary>Runs frames until the condition holds; false when the time runs out.</summary>
        public static bool WaitFor(Func<bool> condition, float seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                Runtime.Step();
                bool ok;
                try { ok = condition(); } catch (Exception) { ok = false; }
                if (ok) return true;
                System.Threading.Thread.Sleep(20);
            }
            return false;
        }
    }
}
