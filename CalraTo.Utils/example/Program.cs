using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using CalraTo.Utils;

namespace CalraTo.Utils.Example
{
    /// <summary>
    /// Does Unity's part for one dialog: builds the view as a scene would, then shows it with the
    /// title and message given as arguments and clicks OK.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string title = args.Length > 0 ? args[0] : "CalraTo";
            string message = args.Length > 1 ? args[1] : "Signed in.";

            var view = new MessageBoxView();
            var window = new RectTransform { sizeDelta = new Vector2(400f, 100f) };
            var titleText = new Text();
            titleText.rectTransform.sizeDelta = new Vector2(360f, 30f);
            var ok = new Button();

            // The scene fills the [SerializeField] fields and starts with the dialog hidden.
            Serialize(view, "m_TxtTitle", titleText);
            Serialize(view, "m_TxtMessage", new Text());
            Serialize(view, "m_BtnClose", new Button());
            Serialize(view, "m_BtnOk", ok);
            Serialize(view, "m_WindowObject", window);
            view.gameObject.SetActive(false);

            bool callbackRan = false;
            view.Init(title, message, () => callbackRan = true);
            Console.WriteLine("window: {0} x {1}, shown: {2}", window.sizeDelta.x, window.sizeDelta.y, view.gameObject.activeSelf);

            ok.onClick.Invoke();
            Console.WriteLine("OK clicked: callback ran: {0}, shown: {1}", callbackRan, view.gameObject.activeSelf);
        }

        private static void Serialize(MessageBoxView view, string field, object value)
        {
            typeof(MessageBoxView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(view, value);
        }
    }
}
