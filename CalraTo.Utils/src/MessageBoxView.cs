/*
 * Shows a message window: Init stores an optional callback, rebinds both buttons, sets the texts,
 * fits the window height to them and activates it. The close button only hides the object, while
 * OK runs the callback and then hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace CalraTo.Utils
{
    public class MessageBoxView : MonoBehaviour
    {
        [SerializeField] private Text m_TxtTitle = default;

        [SerializeField] private Text m_TxtMessage = default;

        [SerializeField] private Button m_BtnClose = default;

        [SerializeField] private Button m_BtnOk = default;

        [SerializeField] private RectTransform m_WindowObject = default;

        /// <summary>
        /// Replaced on every Init and run only by OK, so closing through the close button skips it.
        /// </summary>
        private Action m_Callback = null;

        public void Init(string title, string message, Action callback = null)
        {
            m_Callback = callback;

            // Each Init adds the listeners afresh, so the earlier ones go first.
            m_BtnClose.onClick.RemoveAllListeners();
            m_BtnOk.onClick.RemoveAllListeners();

            m_BtnClose.onClick.AddListener(delegate
            {
                CloseWindow();
            });

            m_BtnOk.onClick.AddListener(delegate
            {
                Accept();
            });

            m_TxtTitle.text = title;

            m_TxtMessage.text = message;

            // Runs after the texts are set, so preferredHeight reflects the new message.
            ResizeWindow();

            this.gameObject.SetActive(true);
        }

        private void CloseWindow()
        {
            this.gameObject.SetActive(false);
        }

        private void Accept()
        {
            m_Callback?.Invoke();

            CloseWindow();
        }

        private void ResizeWindow()
        {
            // Example: a 30-high title and a 100-high message give 36.75 + 30 + 100 + 72 = 238.75.
            var height = 36.75f + m_TxtTitle.rectTransform.rect.height + m_TxtMessage.preferredHeight + 72f;

            // Only the height changes; the width is kept.
            m_WindowObject.sizeDelta = new Vector2(m_WindowObject.sizeDelta.x, height);
        }
    }
}
