/*
 * Keeps a button over its Target tower and, when clicked, rebuilds a destroyed tower or repairs a
 * damaged friendly one through the TowerController. Each frame Update maps the tower's world
 * position through the main camera to the screen, then into GameUICamera space, and keeps the
 * button's own z. It shows the children only while a build or a repair is possible. OnClick tries
 * a build before a repair. A build replaces Target with the tower the controller returns, so the
 * button then follows that tower.
 */
using UnityEngine;

/// <summary>
/// The button over a tower: builds a hero tower on a destroyed one, repairs a damaged one.
/// </summary>
public class BuildButtonUIController : MonoBehaviour
{
    #region FIELDS

    public Camera GameUICamera;
    public TowerController Controller;
    public MinimapController Minimap;
    public Tower Target;

    #endregion

    #region MONOBEHAVIOURS

    private void Start()
    {
        name = Target.name + "_button";
    }

    private void Update()
    {
        Vector3 position = GameUICamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(Target.transform.position));
        transform.position = new Vector3(position.x, position.y, transform.position.z);
        bool usable = CanBuild() || CanRepair();
        foreach (Transform child in transform)
        {
            // Hiding the children instead of this object keeps Update running, so the button can
            // come back when a build or repair becomes possible.
            child.gameObject.SetActive(usable);
        }
    }

    private void OnClick()
    {
        if (CanBuild())
        {
            switch (Target.SelfCharacterName)
            {
                case Character.CharacterName.TowerRanged:
                    Target = Controller.BuildRangedTower(Target);
                    break;
                case Character.CharacterName.TowerArea:
                    Target = Controller.BuildAreaTower(Target);
                    break;
                case Character.CharacterName.TowerSlow:
                    Target = Controller.BuildIceTower(Target);
                    break;
                case Character.CharacterName.TowerLaser:
                    Target = Controller.BuildLaserTower(Target);
                    break;
            }
        }
        else if (CanRepair())
        {
            Controller.RepairTower(Target);
        }
    }

    #endregion

    #region METHODS

    private bool CanBuild()
    {
        // A standing tower maps to Undefined, which matches no case, so only destroyed towers can
        // be rebuilt. Each kind also needs its tower available and its build ready.
        switch (Target.IsDestroyed() ? Target.SelfCharacterName : Character.CharacterName.Undefined)
        {
            case Character.CharacterName.TowerRanged:
                return Controller.IsRangedTowerAvailable && Controller.IsBuildRangedTowerReady();
            case Character.CharacterName.TowerArea:
                return Controller.IsAreaTowerAvailable && Controller.IsBuildAreaTowerReady();
            case Character.CharacterName.TowerSlow:
                return Controller.IsIceTowerAvailable && Controller.IsBuildIceTowerReady();
            case Character.CharacterName.TowerLaser:
                return Controller.IsLaserTowerAvailable && Controller.IsBuildLaserTowerReady();
        }
        return false;
    }

    private bool CanRepair()
    {
        // A repair needs a friendly tower that is still standing and below its maximum health, and
        // the controller's Repaired flag must still be clear.
        return !Target.IsEnemy && !Target.IsDestroyed() && !Controller.Repaired && Target.CurrentStats.Health < Target.GetMaxHealth();
    }

    #endregion
}
