// Stand-in for the Super Calendar plug-in; the plug-in is not available here.
// The callers import Paroxe.SuperCalendar and System.Globalization and still name `Calendar` alone, so the
// component sits in the global namespace (found before any imported one) and the namespace only has to exist.
using System;
using UnityEngine;

// The calendar keeps the picked day: today at first, set by the host as a user's pick.
public class Calendar : MonoBehaviour
{
    public DateTime DateTime { get; set; } = DateTime.Today;
}

namespace Paroxe.SuperCalendar
{
    internal static class NamespaceMarker { }
}
