using MHLab.Patch.Core.Client;
using MHLab.Patch.Core.Client.Models;
using Newtonsoft.Json;
using UnityEngine;
using Application = UnityEngine.Application;
using WebClient = System.Net.WebClient;

/// <summary>
/// Both lifecycle methods are empty, so attaching this component adds no behaviour.
/// </summary>
public class UpdateChecker : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
