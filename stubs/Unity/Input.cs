// Stand-in for the Unity engine (UnityEngine): Input (one mouse pointer set by the host, no touches) and the host's
// pointer calls (Host.Click / Drag / MouseDown / SetPointer ...), which deliver what Unity's EventSystem would.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Input
    {
        static bool held, down;
        internal static GameObject dragObject;      // receives the drag events of the drag in progress
        internal static PointerEventData dragEvent;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => 0;

        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        internal static void SetPointer(Vector2 screen, bool isHeld)
        {
            mousePosition = screen;
            if (isHeld && !held) down = true;
            held = isHeld;
        }

        internal static void ResetState()
        {
            mousePosition = Vector3.zero;
            held = down = false;
            dragObject = null;
            dragEvent = null;
        }

        // Button-down lasts only for the frame in which it happened.
        internal static void EndFrame() => down = false;
    }

    public static partial class Host
    {
        public static Vector2 WorldToScreen(Vector3 world)
        {
            var cam = Camera.main;
            return cam != null ? cam.WorldToScreenPoint(world) : Camera.ToScreen(world, Vector3.zero, 3.84f);
        }

        public static void SetPointer(Vector3 world, bool held) => Input.SetPointer(WorldToScreen(world), held);

        static PointerEventData PointerAt(GameObject go)
        {
            Vector2 p = WorldToScreen(go.transform.position);
            return new PointerEventData(EventSystem.current) { position = p, pressPosition = p, delta = Vector2.zero };
        }

        // pointerDown, pointerUp, pointerClick on go (or its nearest parent handling each), as a tap in Unity.
        public static void Click(GameObject go)
        {
            var e = PointerAt(go);
            Input.SetPointer(e.position, Input.GetMouseButton(0));
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, e, ExecuteEvents.pointerClickHandler);
        }

        public static void Drag(GameObject go, Vector3 toWorld, int steps = 5)
        {
            BeginDrag(go);
            DragTo(go, toWorld, steps);
            EndDrag(go);
        }

        // Like Unity, the drag goes to go or its nearest parent with an IDragHandler; that object gets every drag event.
        public static void BeginDrag(GameObject go)
        {
            var e = PointerAt(go);
            Input.SetPointer(e.position, true);
            Input.dragObject = ExecuteEvents.GetEventHandler<IDragHandler>(go) ?? go;
            Input.dragEvent = e;
            ExecuteEvents.Execute(Input.dragObject, e, ExecuteEvents.beginDragHandler);
            e.dragging = true;
        }

        // `steps` drag events moving the pointer in even steps to toWorld, each followed by Frame().
        public static void DragTo(GameObject go, Vector3 toWorld, int steps = 5)
        {
            if (Input.dragEvent == null) BeginDrag(go);
            var e = Input.dragEvent;
            Vector3 from = e.position, to = WorldToScreen(toWorld);
            for (int i = 1; i <= steps; i++)
            {
                Vector3 p = Vector3.Lerp(from, to, (float)i / steps);
                e.delta = p - (Vector3)e.position;
                e.position = p;
                Input.SetPointer(p, true);
                ExecuteEvents.Execute(Input.dragObject, e, ExecuteEvents.dragHandler);
                Frame();
            }
        }

        public static void EndDrag(GameObject go)
        {
            var e = Input.dragEvent ?? PointerAt(go);
            ExecuteEvents.Execute(Input.dragObject ?? go, e, ExecuteEvents.endDragHandler);
            e.dragging = false;
            Input.SetPointer(e.position, false);
            Input.dragObject = null;
            Input.dragEvent = null;
        }

        public static void MouseDown(GameObject go) => Mouse(go, true, "OnMouseDown");
        public static void MouseUp(GameObject go) => Mouse(go, false, "OnMouseUp");

        static void Mouse(GameObject go, bool held, string message)
        {
            SetPointer(go.transform.position, held);
            go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
