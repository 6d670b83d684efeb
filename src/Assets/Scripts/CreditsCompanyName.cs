/*
 * Shows a company heading in the credits, writing the given name in upper case.
 */
using UnityEngine;

public class CreditsCompanyName : MonoBehaviour {
    #region FIELDS

    public UILabel CompanyNameLabel;
    #endregion

    #region METHODS
    public void SetText(string p_companyName)
    {
        CompanyNameLabel.text = p_companyName.ToUpper();
    }

    #endregion
}
