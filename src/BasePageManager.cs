using System.Collections.Generic;
using UnityEngine;

public class BasePageManager : MonoBehaviour
{
    // Values handed from one page to the next (levels write "UnlockedMap").
    public static Dictionary<string, object> sharedData = new Dictionary<string, object>();
}
