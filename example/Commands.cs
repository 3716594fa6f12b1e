// The player's mouse and keyboard as line commands: click NAME, drag FROM TO, throw NAME DX DY, slide NAME FRACTION,
// type NAME TEXT, key KEYCODE, frames N, show NAME, quit. NAME is an object's name or path (a path may be partial: its
// last parts); NAME#N is the N-th of them in hierarchy order. Only what the player can see counts (active, and not
// hidden by a CanvasGroup at alpha 0); a click also passes over what a CanvasGroup makes unclickable, as Unity's
// raycaster does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Host;
using UnityEngine.UI;

namespace Example
{
    public class Commands
    {
        readonly TextWriter output;
        public bool QuitRequested { get; private set; }
        public int FramesRun { get; private set; }
        public void ResetFramesRun() { FramesRun = 0; }

        public Commands(TextWriter output) { this.output = output; }

        // Runs one command line; returns how many frames the loop should run before reading the next command.
        public int Run(string line)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return 0;
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            string[] args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (parts[0])
            {
                case "click": Click(arg); return 0;
                case "drag":
                    if (args.Length == 2) Drag(args[0], args[1]); else output.WriteLine("[host] usage: drag FROM TO");
                    return 0;
                case "throw":
                    if (args.Length == 3 && Number(args[1], out float dx) && Number(args[2], out float dy)) Throw(args[0], dx, dy);
                    else output.WriteLine("[host] usage: throw NAME DX DY");
                    return 0;
                case "slide":
                    if (args.Length == 2 && Number(args[1], out float fraction)) Slide(args[0], fraction);
                    else output.WriteLine("[host] usage: slide NAME FRACTION");
                    return 0;
                case "type":
                    string[] nameAndText = arg.Split(' ', 2);
                    if (nameAndText.Length == 2) Type(nameAndText[0], nameAndText[1]); else output.WriteLine("[host] usage: type NAME TEXT");
                    return 0;
                case "key":
                    if (Enum.TryParse(arg, true, out KeyCode key)) Player.PressKey(key); else output.WriteLine("[host] unknown key: " + arg);
                    return 0;
                case "frames": return int.TryParse(arg, out int n) && n > 0 ? n : 0;
                case "show": Show(arg); return 0;
                case "quit": QuitRequested = true; return 0;
                default: output.WriteLine("[host] unknown command: " + line); return 0;
            }
        }

        static bool Number(string text, out float value) =>
            float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

        // The active object with this name or path (a path may be partial: its last parts) that the player can see;
        // NAME#N is the N-th of them in hierarchy order.
        public static GameObject Find(string name) => Find(name, Visible);

        static GameObject Find(string name, Func<Transform, bool> reach)
        {
            int n = 1, hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int nth) && nth > 0) { n = nth; name = name.Substring(0, hash); }
            foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (root.parent == null)
                    foreach (Transform t in Hierarchy(root))
                        if (t.gameObject.activeInHierarchy && (t.name == name || Path(t) == name || Path(t).EndsWith("/" + name)) && reach(t) && --n == 0)
                            return t.gameObject;
            return null;
        }

        static IEnumerable<Transform> Hierarchy(Transform t)
        {
            yield return t;
            for (int i = 0; i < t.childCount; i++)
                foreach (Transform c in Hierarchy(t.GetChild(i))) yield return c;
        }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        // Seen: no CanvasGroup above it at alpha 0. Clickable: seen, and no CanvasGroup above it that lets raycasts
        // through or makes it uninteractable.
        static bool Visible(Transform t) => Groups(t, g => g.alpha > 0f);
        static bool Clickable(Transform t) => Groups(t, g => g.alpha > 0f && g.blocksRaycasts && g.interactable);

        static bool Groups(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !allows(group)) return false;
            }
            return true;
        }

        static Vector3 ScreenPoint(GameObject go)
        {
            // screen-space UI sits under the canvas in screen coordinates; the town is seen through the game view: the
            // objects camera's picture on the RawImage (where the player moved it), shown by the UI camera, as the game maps it
            var main = MainController.Instance;
            if (go.GetComponentInParent<Canvas>() != null || main == null) return go.transform.position;
            return main.UICamera.GetComponent<Camera>().WorldToScreenPoint(CommonUtility.ComputeOffsetPosition(go.transform, go.transform, main.ObjectsCamera.transform, main.RenderTexture.transform));
        }

        // One frame; the mouse events run inside it, after input is read and before Update, as in Unity.
        void Frame(Action inputEvents = null) { Player.Frame(inputEvents); FramesRun++; }

        GameObject hovered;

        // The mouse moves onto an object: the one it leaves gets exit, this one enter (pointer handlers, OnMouse*).
        void MoveOnto(GameObject go, PointerEventData data)
        {
            if (go == hovered) return;
            if (hovered != null)
            {
                foreach (var h in hovered.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
                hovered.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
            }
            hovered = go;
            foreach (var h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
            go.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
        }

        // The mouse moves onto the object at that point and goes down on it.
        PointerEventData Press(GameObject go, Vector3 at)
        {
            var data = new PointerEventData(EventSystem.current) { position = at };
            Player.SetMouse(at);
            Frame(() => MoveOnto(go, data));
            Player.SetMouseButton(0, true);
            Frame(() =>
            {
                foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            });
            return data;
        }

        public void Click(string name)
        {
            GameObject go = Find(name, Clickable);
            if (go == null) { output.WriteLine("[host] nothing to click: " + name); return; }
            var data = Press(go, ScreenPoint(go));
            Player.SetMouseButton(0, false);
            Frame(() =>
            {
                if (go == null) return;
                foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
                foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            });
        }

        // The pressed mouse carried from a to b over some frames, the held object getting its drag events.
        void Carry(GameObject from, PointerEventData data, Vector3 a, Vector3 b, int steps)
        {
            for (int i = 1; i <= steps; i++)
            {
                Vector3 p = Vector3.Lerp(a, b, i / (float)steps);
                Player.SetMouse(p);
                bool first = i == 1;
                Frame(() =>
                {
                    data.position = p;
                    if (from == null) return;
                    if (first) foreach (var h in from.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
                    foreach (var h in from.GetComponents<IDragHandler>()) h.OnDrag(data);
                    from.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
                });
            }
        }

        // The mouse lets go of what it held, over the drop target if there is one.
        void Release(GameObject from, PointerEventData data, GameObject to)
        {
            Player.SetMouseButton(0, false);
            Frame(() =>
            {
                if (from != null)
                {
                    foreach (var h in from.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
                    foreach (var h in from.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
                    from.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                }
                if (to != null)
                {
                    foreach (var h in to.GetComponents<IDropHandler>()) h.OnDrop(data);
                    MoveOnto(to, data);
                }
            });
        }

        // Mouse down on one object, the mouse carried over some frames, released over the other.
        public void Drag(string fromName, string toName)
        {
            GameObject from = Find(fromName, Clickable), to = Find(toName, Clickable);
            if (from == null || to == null) { output.WriteLine("[host] nothing to drag: " + (from == null ? fromName : toName)); return; }
            Vector3 a = ScreenPoint(from), b = ScreenPoint(to);
            var data = Press(from, a);
            Carry(from, data, a, b, 10);
            Frame();    // the hand comes to rest over the target before it lets go
            Release(from, data, to);
        }

        // Grabs an object, carries the mouse DX,DY screen pixels over some frames and lets go while it still moves.
        public void Throw(string name, float dx, float dy)
        {
            GameObject go = Find(name, Clickable);
            if (go == null) { output.WriteLine("[host] nothing to throw: " + name); return; }
            Vector3 a = ScreenPoint(go), b = a + new Vector3(dx, dy, 0f);
            var data = Press(go, a);
            Carry(go, data, a, b, 10);
            Player.SetMouse(b + new Vector3(dx, dy, 0f) / 10f);
            Release(go, data, null);
        }

        // Presses a slider where its value stands and carries the mouse to FRACTION of its length, as a player's drag does.
        public void Slide(string name, float fraction)
        {
            GameObject go = Find(name, Clickable);
            var slider = go != null ? go.GetComponent<Slider>() : null;
            if (slider == null) { output.WriteLine("[host] no slider: " + name); return; }
            var corners = new Vector3[4];
            ((RectTransform)go.transform).GetWorldCorners(corners);
            Vector3 a = Vector3.Lerp(corners[0], corners[2], 0.5f), b = a;
            a.x = Mathf.Lerp(corners[0].x, corners[3].x, slider.normalizedValue);
            b.x = Mathf.Lerp(corners[0].x, corners[3].x, fraction);
            var data = Press(go, a);
            Carry(go, data, a, b, 5);
            Release(go, data, null);
        }

        // Clicks an input field, types TEXT into it (the focus selects all, so the first character replaces what
        // stood there) and presses Enter, which ends the edit.
        public void Type(string name, string text)
        {
            GameObject go = Find(name, Clickable);
            var field = go != null ? go.GetComponent<TMP_InputField>() : null;
            if (field == null) { output.WriteLine("[host] no input field: " + name); return; }
            Click(name);
            Frame(() => { for (int i = 1; i <= text.Length; i++) field.text = text.Substring(0, i); });
            Player.PressKey(KeyCode.Return);
            Frame(() => field.DeactivateInputField());
        }

        // Prints the texts under an object that the player can see: the headless way to look at a panel.
        public void Show(string name)
        {
            GameObject go = Find(name);
            if (go == null) { output.WriteLine("[host] nothing to show: " + name); return; }
            output.WriteLine("[show] " + Path(go.transform));
            foreach (var text in go.GetComponentsInChildren<Text>())
                if (!string.IsNullOrEmpty(text.text) && Visible(text.transform)) output.WriteLine("  " + text.name + ": " + text.text);
            foreach (var text in go.GetComponentsInChildren<TMP_Text>())
                if (!string.IsNullOrEmpty(text.text) && Visible(text.transform)) output.WriteLine("  " + text.name + ": " + text.text);
        }
    }
}
