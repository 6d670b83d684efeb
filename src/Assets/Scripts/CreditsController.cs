/*
 * Builds and scrolls the credits roll. Awake instantiates one heading per company and one item per
 * role below it. It steps a y cursor down so each block sits under the previous one. Update then
 * moves the whole roll up at TextSpeed units per second and closes the popup once it has scrolled
 * past the last entry. SpeedUp and SpeedDown change the speed in steps of 100 and show it as a
 * multiplier.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour
{
    #region STRUCTS
    [System.Serializable]
    public class RoleData
    {
        public string Role;
        public string[] Names;
    }

    [System.Serializable]
    public class CompanyData
    {
        public string CompanyName;
        public RoleData[] Roles;
    }
    #endregion

    #region FIELDS
    public CreditsItem CreditItem;
    public CreditsCompanyName CompanyName;

    private Vector3 m_currentPosition;
    private float m_currentY;

    public float TextSpeed;
    public UILabel TextSpeedLabel;

    public CompanyData[] CompaniesList;

    private float m_posY;
    private bool m_ready;
    #endregion

    #region MONOBEHAVIOURS

    private void Awake()
    {
        transform.localPosition = new Vector3(0, -1200, 0);

        m_currentY = -290;

        m_currentPosition = new Vector3(0, m_currentY, -20);
        CreditsCompanyName company;
        CreditsItem credit;
        foreach (CompanyData data in CompaniesList)
        {
            company = Instantiate(CompanyName) as CreditsCompanyName;
            company.transform.parent = transform;
            company.transform.localPosition = m_currentPosition;
            company.SetText(data.CompanyName);
            // Each company heading takes 240 units of height before its roles start.
            m_currentY -= 240;
            m_currentPosition.y = m_currentY;

            foreach (RoleData roleData in data.Roles)
            {
                credit = Instantiate(CreditItem) as CreditsItem;
                credit.transform.parent = transform;
                credit.transform.localPosition = m_currentPosition;
                credit.SetText(roleData.Role, roleData.Names);
                // A role block takes 190 units plus 75 per name: a role with 3 names moves the
                // cursor 190 + 225 = 415 down.
                m_currentY -= 190 + 75 * roleData.Names.Length;
                m_currentPosition.y = m_currentY;
            }
        }

        m_ready = true;
    }

    private void Update()
    {
        // m_posY starts at zero and grows by TextSpeed each second, so the roll's position is
        // driven entirely from it.
        m_posY += TextSpeed * Time.deltaTime;
        transform.localPosition = new Vector3(0, m_posY, 0);

        // m_currentY now holds the bottom of the layout, so the roll closes 1600 units after
        // passing it: with m_currentY at -2000 it closes once m_posY exceeds 3600.
        if (m_ready && m_posY > -m_currentY + 1600)
        {
            PopupManager.Instance.ClosePopup();
        }
    }

    #endregion

    #region METHODS

    private void SkipClick()
    {
        PopupManager.Instance.ClosePopup();
    }

    private void SpeedUp()
    {
        if (TextSpeed < 900)
        {
            TextSpeed += 100;
        }

        // Float division, so 300 shows as 3x and 350 as 3.5x.
        TextSpeedLabel.text = TextSpeed / 100 + "x";
    }

    private void SpeedDown()
    {
        if (TextSpeed > 0)
        {
            TextSpeed -= 100;
        }

        if (TextSpeed > 0)
        {
            TextSpeedLabel.text = TextSpeed / 100 + "x";
        }
        else
        {
            TextSpeedLabel.text = "0x";
        }
    }

    #endregion
}
