// Stand-in for the time page TimeComponent reads (http://nist.time.gov/timezone.cgi): requests to that host are
// handed to this page on loopback, which answers the current UTC time and date in the page's cells.
using System;
using System.Globalization;

namespace Site
{
    public static class TimePage
    {
        private static bool m_started;

        public static void Start()
        {
            if (!m_started)
            {
                m_started = true;
                ProfileService.Serve("http://nist.time.gov/", p_request => DateTime.UtcNow.ToString(
                    "'<td>'HH:mm:ss'</td><td>'dddd, MMMM dd, yyyy'</td>'", CultureInfo.InvariantCulture));
            }
        }
    }
}
