/// <summary>
/// Forwards a click to the dashboard to toggle category number id.
/// </summary>
public class CategorieId : UnityEngine.MonoBehaviour
{
    public int id;
    public DashboardController controller;

    public void setId()
    {
        this.controller.toogleCategorie (this.id);
    }
}
