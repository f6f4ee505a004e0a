/*
 * Tracks a set of child Mushroom pickups for a quest. Activation arms every unpicked mushroom, and
 * each pick marks its slot; when all slots are marked, the controller destroys itself. The state
 * and the per-mushroom picked flags are saved, so a reload in the Activated state removes
 * mushrooms already picked and re-arms the rest.
 */
using UnityEngine;

public class MushroomController : Activator, ISavable
{
    private Mushroom[] children;
    private State state;

    private bool[] mushroomsData;

    private void Awake()
    {
        children = GetComponentsInChildren<Mushroom>();
        // One flag per child, in GetComponentsInChildren order; the index handed to each mushroom
        // points into this array.
        mushroomsData = new bool[children.Length];
    }

    private void ActivateMushrooms()
    {
        for (int i = 0; i < children.Length; i++)
        {
            Mushroom m = children[i];
            if (mushroomsData[i])
                Destroy(m.gameObject);
            else
                m.Activate(i, MushromPicked);
        }
    }

    #region Activator override

    public override void Activate()
    {
        state = State.Activated;
        ActivateMushrooms();
    }

    #endregion

    private void MushromPicked(int index)
    {
        mushroomsData[index] = true;
        // With three mushrooms, picks 0 and 2 leave [true,false,true], so only the pick of 1
        // finishes the set.
        if (System.Array.TrueForAll(mushroomsData, value => value))
        {
            state = State.Destroyed;
            Destroy(gameObject);
        }
    }

    #region ISavable implementation

    void ISavable.SetLoadData(object loadData)
    {
        object[] loadDataArray = (object[])loadData;
        state = (State)loadDataArray[0];
        if (state == State.Activated)
        {
            // The loaded array replaces the one made in Awake, and ActivateMushrooms indexes it by
            // child, so its length must cover the child count.
            mushroomsData = (bool[])loadDataArray[1];
            ActivateMushrooms();
        }
        else if (state == State.Destroyed)
        {
            Destroy(gameObject);
        }
    }

    object ISavable.GetSaveData()
    {
        // Flags are stored only while Activated; other states store null in the second slot, which
        // SetLoadData does not read for them.
        return new object[] { state, state == State.Activated ? mushroomsData : null };
    }

    string ISavable.SaveKey()
    {
        return "Granny_Mushrooms";
    }

    #endregion

    private enum State
    {
        Idle,
        Activated,
        Destroyed
    }
}
