/*
 * Tests a MessageBoxView. Its private serialized fields are set through reflection to stub texts,
 * buttons and a 400 by 100 window, and the view is then hidden, as a loaded scene would leave it.
 * xUnit makes a new instance of the class for each test, so every test starts from this hidden,
 * unused view. Clicks are made by invoking the buttons' onClick events directly.
 */
using System.Reflection;
using CalraTo.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CalraTo.Tests
{
    public class MessageBoxViewTests
    {
        private readonly MessageBoxView m_View = new MessageBoxView();
        private readonly Text m_Title = new Text();
        private readonly Text m_Message = new Text();
        private readonly Button m_Close = new Button();
        private readonly Button m_Ok = new Button();
        private readonly RectTransform m_Window = new RectTransform { sizeDelta = new Vector2(400f, 100f) };

        public MessageBoxViewTests()
        {
            // The scene fills the [SerializeField] fields and starts with the dialog hidden.
            m_Title.rectTransform.sizeDelta = new Vector2(360f, 30f);
            Serialize("m_TxtTitle", m_Title);
            Serialize("m_TxtMessage", m_Message);
            Serialize("m_BtnClose", m_Close);
            Serialize("m_BtnOk", m_Ok);
            Serialize("m_WindowObject", m_Window);
            m_View.gameObject.SetActive(false);
        }

        [Fact]
        public void InitShowsTheTextsInAWindowSizedToThem()
        {
            m_View.Init("Sign-in", "Your session has ended.\nPlease sign in again.");

            Assert.Equal("Sign-in", m_Title.text);
            Assert.Equal("Your session has ended.\nPlease sign in again.", m_Message.text);
            Assert.True(m_View.gameObject.activeSelf);
            Assert.Equal(400f, m_Window.sizeDelta.x);
            // With the stubs, the title height is the 30 set on its rect and the two-line message
            // measures 2 × 18 = 36, so the expected height is 36.75 + 30 + 36 + 72 = 174.75.
            Assert.Equal(36.75f + 30f + m_Message.preferredHeight + 72f, m_Window.sizeDelta.y);
        }

        [Fact]
        public void OkRunsTheCallbackBeforeHiding()
        {
            int calls = 0;
            bool shownDuringCallback = false;
            m_View.Init("Sign-in", "First.");
            // A first Init without a callback comes before this one, and one click must still run
            // the callback exactly once.
            m_View.Init("Sign-in", "Done.", () => { calls++; shownDuringCallback = m_View.gameObject.activeSelf; });

            m_Ok.onClick.Invoke();

            Assert.Equal(1, calls);
            // This is recorded inside the callback, so true means the callback runs while the
            // dialog is still shown.
            Assert.True(shownDuringCallback);
            Assert.False(m_View.gameObject.activeSelf);
        }

        [Fact]
        public void CloseAndACallbacklessOkOnlyHide()
        {
            int calls = 0;
            m_View.Init("Sign-in", "Done.", () => calls++);
            m_Close.onClick.Invoke();
            Assert.False(m_View.gameObject.activeSelf);
            Assert.Equal(0, calls);

            m_View.Init("Sign-in", "Done.");
            m_Ok.onClick.Invoke();
            Assert.False(m_View.gameObject.activeSelf);
        }

        private void Serialize(string field, object value)
        {
            // GetField gives null for an unknown name, so a renamed field makes SetValue throw
            // here and fails every test in the constructor.
            typeof(MessageBoxView).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_View, value);
        }
    }
}
