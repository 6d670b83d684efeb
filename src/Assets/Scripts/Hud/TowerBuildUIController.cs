/*
 * Creates one build button per Tower found under TowersParent, parents it to this object and hands
 * it the UI camera, tower controller, minimap and its target tower.
 */
using UnityEngine;

/// <summary>
/// This class controls the tower build screen.
/// </summary>
public class TowerBuildUIController : MonoBehaviour 
{
    #region FIELDS
    
    public Camera GameUICamera;
    public TowerController Controller;
    public MinimapController Minimap;
    public BuildButtonUIController Button;
    public GameObject TowersParent;
    #endregion

    #region MONOBEHAVIOURS

    private void Start()
    {
        if (TowersParent == null)
        {
            Debug.LogWarning("TowerBuildController> TowersParent is null.");
            return;
        }

        // GetComponentsInChildren also checks TowersParent itself and skips inactive objects.
        foreach (Tower tower in TowersParent.GetComponentsInChildren<Tower>())
        {
            BuildButtonUIController buildButton = Instantiate(Button) as BuildButtonUIController;
            buildButton.transform.parent = transform;
            // Setting the parent keeps the world scale, so the local scale is reset to one
            // afterwards.
            buildButton.transform.localScale = Vector3.one;

            buildButton.GameUICamera = GameUICamera;
            buildButton.Controller = Controller;
            buildButton.Minimap = Minimap;
            buildButton.Target = tower;
        }
    }

    #endregion
}
