// The player's mouse and keyboard as line commands: click NAME, drag FROM TO, key KEYCODE, frames N, show NAME, quit.
using System;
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
            switch (parts[0])
            {
                case "click": Click(arg); return 0;
                case "drag":
                    string[] ends = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (ends.Length == 2) Drag(ends[0], ends[1]); else output.WriteLine("[host] usage: drag FROM TO");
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

        // The active object with this name or path (a path may be partial: its last parts).
        public static GameObject Find(string name)
        {
            GameObject found = GameObject.Find(name);
            if (found != null) return found;
            foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (t.gameObject.activeInHierarchy && (t.name == name || Path(t).EndsWith("/" + name))) return t.gameObject;
            return null;
        }

        static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

        static Vector3 ScreenPoint(GameObject go)
        {
            // screen-space UI sits under the canvas in screen coordinates; the town is seen through the game view: the
            // objects camera's picture on the RawImage (where the player moved it), shown by the UI camera, as the game maps it
            var main = MainController.Instance;
            if (go.GetComponentInParent<Canvas>() != null || main == null) return go.transform.position;
            return main.UICamera.GetComponent<Camera>().WorldToScreenPoint(TortaVio.ComputeOffsetPosition(go.transform, go.transform, main.ObjectsCamera.transform, main.RenderTexture.transform));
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

        public void Click(string name)
        {
            GameObject go = Find(name);
            if (go == null) { output.WriteLine("[host] nothing to click: " + name); return; }
            var data = new PointerEventData(EventSystem.current) { position = ScreenPoint(go) };
            Player.SetMouse(data.position);
            Frame(() => MoveOnto(go, data));
            Player.SetMouseButton(0, true);
            Frame(() =>
            {
                foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            });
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

        // Mouse down on one object, the mouse carried over some frames, released over the other.
        public void Drag(string fromName, string toName)
        {
            GameObject from = Find(fromName), to = Find(toName);
            if (from == null || to == null) { output.WriteLine("[host] nothing to drag: " + (from == null ? fromName : toName)); return; }
            Vector3 a = ScreenPoint(from), b = ScreenPoint(to);
            var data = new PointerEventData(EventSystem.current) { position = a };
            Player.SetMouse(a);
            Frame(() => MoveOnto(from, data));
            Player.SetMouseButton(0, true);
            Frame(() =>
            {
                foreach (var h in from.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
                from.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            });
            const int steps = 10;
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
            Frame();    // the hand comes to rest over the target before it lets go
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

        // Prints the active texts under an object: the headless way to look at a panel.
        public void Show(string name)
        {
            GameObject go = Find(name);
            if (go == null) { output.WriteLine("[host] nothing to show: " + name); return; }
            output.WriteLine("[show] " + Path(go.transform));
            foreach (var text in go.GetComponentsInChildren<Text>())
                if (!string.IsNullOrEmpty(text.text)) output.WriteLine("  " + text.name + ": " + text.text);
            foreach (var text in go.GetComponentsInChildren<TMP_Text>())
                if (!string.IsNullOrEmpty(text.text)) output.WriteLine("  " + text.name + ": " + text.text);
        }
    }
}
