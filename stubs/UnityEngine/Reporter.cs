// Plain stand-in for the in-game log viewer: only the fields that the scripts set.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public bool show;
    public int numOfCircleToShow;
}
