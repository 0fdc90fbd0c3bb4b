using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>Reaches the private members the program's handlers use, and waits on the UI thread.</summary>
    static class TestSupport
    {
        public static object Field(object o, string name)
        {
            for (Type type = o.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                    return field.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static T Get<T>(object o, string name)
        {
            return (T)Field(o, name);
        }

        public static void Set(object o, string name, object value)
        {
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>Runs the message loop until done, for at most a minute.</summary>
        public static void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>Runs look once on the first open form of type T that ready accepts; look closes it.</summary>
        public static System.Windows.Forms.Timer WhenShown<T>(Func<T, bool> ready, Action<T> look) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(ready);
                if (dialog == null)
                    return;
                timer.Stop();
                look(dialog);
            };
            timer.Start();
            return timer;
        }

        /// <summary>"$body*hh", hh the XOR of the body's cp1251 bytes.</summary>
        public static string Sentence(string body)
        {
            int sum = 0;
            foreach (byte b in Encoding.GetEncoding(1251).GetBytes(body))
                sum ^= b;
            return "$" + body + "*" + sum.ToString("X2");
        }
    }
}
