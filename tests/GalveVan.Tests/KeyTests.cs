/*
 * Checks that Utils.GetKey and MainWindow's private GetKey both keep the text before the last
 * space, and keep the whole text when there is no space.
 */
using System.Reflection;
using GalveVan.Lib.Util;
using Xunit;

namespace GalveVan.Tests
{
    public class KeyTests
    {
        [Fact]
        public void NodeKeyDropsTheCountAfterTheLastSpace()
        {
            MethodInfo own = typeof(MainWindow).GetMethod("GetKey", BindingFlags.NonPublic | BindingFlags.Instance);
            // GetUninitializedObject skips every constructor, so GetKey runs on a window whose
            // fields are all defaults and no form is created.
            MainWindow window = (MainWindow)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MainWindow));
            foreach (string text in new string[] { "名 12", "red shirt 3", "回收站" })
            {
                string expected = text == "回收站" ? "回收站" : text.Substring(0, text.LastIndexOf(' '));
                Assert.Equal(expected, Utils.GetKey(text));
                Assert.Equal(expected, own.Invoke(window, new object[] { text }));
            }
        }
    }
}
