/*
 * Fills one credits entry: the role label from a localized key prefixed with credits_, and the
 * names joined one per line in upper case.
 */
using UnityEngine;

public class CreditsItem : MonoBehaviour
{
    #region FIELDS
    public UILabel Role;
    public UILabel Names;

    #endregion

    #region METHODS

    public void SetText(string p_role, string[] p_names)
    {
        // An empty role leaves the role label blank instead of looking up a key.
        if (p_role == string.Empty)
        {
            Role.text = string.Empty;
        }
        else
        {
            Role.text = Localization.Localize("credits_" + p_role);
        }

        string names = string.Empty;
        Names.text = string.Empty;

        for (int index = 0; index < p_names.Length; index++)
        {
            // Each name gets a trailing newline, so {"a","b"} becomes "A\nB\n".
            names += p_names[index] + "\n";
        }

        Names.text = names.ToUpper();
    }

    #endregion
}
