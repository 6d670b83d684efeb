// Stand-in for the Cartoon Network page around the Web Player: answers the game's UnityRequest calls (login,
// authorization, the three cookies) by sending the callback to the named object, and prints the other site calls.
using System.IO;
using UnityEngine;

namespace Site
{
    public class Page
    {
        public string TEGid;
        private TextWriter m_output;

        public Page(TextWriter p_output, bool p_loggedIn)
        {
            m_output = p_output;
            TEGid = p_loggedIn ? "player" : null;
        }

        public void Call(string p_function, object[] p_args)
        {
            if (p_function != "UnityRequest")
            {
                m_output.WriteLine("[page] " + p_function + "(" + string.Join(", ", p_args) + ")");
                return;
            }
            bool logged = TEGid != null;
            string answer = null;
            switch ((string)p_args[2])
            {
                case "isLoggedIn":
                    answer = logged ? "LOGGED" : "LOG_FAILED";
                    break;
                case "checkAuthorization":
                    answer = logged ? "AUTHORIZED" : "AUTHORIZED_FAILED";
                    break;
                case "readCookie":
                    string name = ((string[])p_args[3])[0];
                    answer = name + "=" + (!logged ? null : name == "TEGid" ? TEGid : name == "authid" ? "1001" : "secret");
                    break;
            }
            GameObject.Find((string)p_args[0]).SendMessage((string)p_args[1], answer);
        }
    }
}
