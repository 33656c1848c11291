using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the game's scene as Unity would load it: "root" with the game's components wired as in
    /// the inspector, the camera and sound sources, and the three uGUI canvases with their named
    /// objects, each button, slider and dropdown wired to the handler its label names.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Builds everything the game finds by name: "root" and its components, the camera, the
        /// sound sources and the three canvases.
        /// </summary>
        public static GameManager Build()
        {
            GameObject root = new GameObject("root");
            GameManager gm = root.AddComponent<GameManager>();
            GUIManager gui = root.AddComponent<GUIManager>();
            Settings settings = root.AddComponent<Settings>();
            gui.Messages = root.AddComponent<MessageSystem>();
            gui.rsHolder = root.AddComponent<ResHolder>();
            // FindTexture looks these up by texture name. A texture that fails to load stays as a
            // null entry.
            gui.rsHolder.textures = new[] { Resources.Load<Texture2D>("cursorPointer"), Resources.Load<Texture2D>("nodpi/ramkapom"), Resources.Load<Texture2D>("nodpi/buttonsmall") };

            GameObject camera = new GameObject("Main Camera");
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();
            new GameObject("SoundEffects").AddComponent<AudioSource>();
            // Sound sources named "SoundEffects" and "SoundEffects 1" to "SoundEffects 5".
            for (int i = 1; i <= 5; i++)
                new GameObject("SoundEffects " + i).AddComponent<AudioSource>();

            gm.canvasSettings = BuildSettings(settings);
            gm.canvasEditorRoomList = BuildEditorList();
            gm.canvasCloneRoomList = BuildCloneList();
            return gm;
        }

        static Canvas BuildSettings(Settings s)
        {
            Canvas canvas = new GameObject("CanvasSettings").AddComponent<Canvas>();
            Transform t = canvas.transform;
            // The handler takes no argument, so the new value is dropped.
            Add<Dropdown>(t, "DropdownResolution").onValueChanged.AddListener(v => s.onResolutionChange());
            Add<Slider>(t, "SliderMusic");
            Add<Slider>(t, "SliderFX");
            foreach (string name in new[] { "TextResolutionInfo", "TextMusicInfo", "TextFXInfo", "TextControlsInfo", "TextPGInfo", "TextPDInfo", "TextLGInfo", "TextLDInfo" })
                Add<Text>(t, name);
            Button(t, "ButtonSave", "TextSave", s.onSave);
            Button(t, "ButtonCancel", "TextCancel", s.onCancel);
            Button(t, "pg", "TextPG", s.onPG);
            Button(t, "pd", "TextPD", s.onPD);
            Button(t, "lg", "TextLG", s.onLG);
            Button(t, "ld", "TextLD", s.onLD);
            return canvas;
        }

        static Canvas BuildEditorList()
        {
            Canvas canvas = new GameObject("CanvasEditorRoomList").AddComponent<Canvas>();
            Transform t = canvas.transform;
            EditorRoomList list = Add<EditorRoomList>(t, "LVRoomsList");
            Button(t, "ButtonBack", "TextBack", list.onBack);
            Add<Text>(t, "TextErrorMessage");
            Add<Text>(t, "TextDeleteConfirmation");
            list.buttonYes = Button(t, "ButtonYes", "TextDeleteYes", list.onDeleteYes).gameObject;
            list.buttonNo = Button(t, "ButtonNo", "TextDeleteNo", list.onDeleteNo).gameObject;

            // The panels are bare Transforms. Add returns the GameObject's own Transform for them,
            // since a GameObject always has exactly one.
            Transform room = Add<Transform>(t, "PanelRoom");
            list.noneditParamsGO = room.gameObject;
            Add<Text>(room, "TextEditorInfo");
            Add<Text>(room, "TextEditorDesc");
            Button(room, "ButtonNew", "TextNew", list.onNew);
            Button(room, "ButtonCloneEditor", "TextCloneEditor", list.onCloneEditor);
            Button(room, "ButtonCloneBuilt", "TextCloneBuilt", list.onCloneBuilt);
            Button(room, "ButtonCloneWorkshop", "TextCloneWorkshop", list.onCloneWorkshop);
            Button(room, "ButtonPlay", "TextPlay", list.onPlay);
            Button(room, "ButtonParams", "TextParams", list.onParamsStart);
            Button(room, "ButtonEdit", "TextEdit", list.onEdit);
            Button(room, "ButtonDelete", "TextDelete", list.onDelete);
            Button(room, "ButtonShare", "TextShare", list.onShare);

            Transform pars = Add<Transform>(t, "PanelParams");
            list.editParamsGO = pars.gameObject;
            Add<Slider>(pars, "SliderX").onValueChanged.AddListener(v => list.onSliderChange());
            Add<Slider>(pars, "SliderY").onValueChanged.AddListener(v => list.onSliderChange());
            foreach (string name in new[] { "TextSliderX", "TextSliderY", "TextPoints", "TextTime" })
                Add<Text>(pars, name);
            foreach (string name in new[] { "PointsInputField", "TimeInputField", "NameInputField", "DescInputField" })
                Add<InputField>(pars, name);
            Button(pars, "ButtonSaveParams", "TextSaveParams", list.onParamsStop);
            return canvas;
        }

        static Canvas BuildCloneList()
        {
            Canvas canvas = new GameObject("CanvasCloneRoomList").AddComponent<Canvas>();
            Transform t = canvas.transform;
            // This component sits on the canvas itself. Its list object is a bare child Transform.
            EditorRoomsForClone clone = canvas.gameObject.AddComponent<EditorRoomsForClone>();
            Add<Transform>(t, "LVRoomsListEditor");
            Add<Text>(t, "TextCloneInfo1");
            Add<Text>(t, "TextCloneInfoMain");
            Button(t, "ButtonBack2", "TextBack2", clone.onBack);
            return canvas;
        }

        /// <summary>
        /// The label Text is a child named after the label. "press" finds the button by the name
        /// given here.
        /// </summary>
        static Button Button(Transform parent, string name, string label, UnityAction onClick)
        {
            Button b = Add<Button>(parent, name);
            Add<Text>(b.transform, label);
            b.onClick.AddListener(onClick);
            return b;
        }

        static T Add<T>(Transform parent, string name) where T : Component, new()
        {
            GameObject go = new GameObject(name);
            // worldPositionStays is false, so the child keeps its local values under the parent.
            go.transform.SetParent(parent, false);
            return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
        }
    }
}
