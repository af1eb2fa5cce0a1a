/// <summary>
/// Forwards a click to the dashboard to toggle continent number id.
/// </summary>
public class ContinentId : UnityEngine.MonoBehaviour
{

    public int id;
    public DashboardController controller;

    public void setId()
    {
        this.controller.toogleContinent(this.id);
    }

}
