/// <summary>
/// Records what a scored answer unlocked: the yeast gain, a master baker flag, and optional
/// category and continent tier rises with their index and tier. The constructor clears all flags,
/// and each add method sets one flag with its data. isEvent is true when any flag is set, and that
/// is when PlayController opens the congratulation popup.
/// </summary>
public class MBEvent
{
    public bool masterBaker;

    public float gain;

    public bool categoryUp;
    public int categoryIndex;
    public int categoryTierIndex;

    public bool continentUp;
    public int continentIndex;
    public int continentTierIndex;

    public MBEvent (float yeast) {
        this.masterBaker = false;
        this.categoryUp = false;
        this.continentUp = false;
        this.gain = yeast;
    }

    public void addCategoryUp(int catIndex, int tierIndex)
    {
        this.categoryUp = true;
        this.categoryIndex = catIndex;
        this.categoryTierIndex = tierIndex;
    }

    public void addContinentUp(int contIndex, int tierIndex)
    {
        this.continentUp = true;
        this.continentIndex = contIndex;
        this.continentTierIndex = tierIndex;
    }

    public void addMasterBaker()
    {
        this.masterBaker = true;
    }

    public bool isEvent()
    {
        return (this.masterBaker || this.categoryUp || this.continentUp);
    }

    public override string ToString ()
    {
        return "Event=> masterBaker:"+(this.masterBaker?"TRUE":"False") +" categoryUp:"+(this.categoryUp?"TRUE":"False") + " continentUp:"+(this.continentUp?"TRUE":"False");
    }
}
