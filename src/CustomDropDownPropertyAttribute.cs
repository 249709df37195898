using System;
using System.Security.Permissions;
using UnityEngine;

/// <summary>
/// AllowMultiple lets one field carry several drop downs. The parameterless constructor leaves
/// SelectedKey null and SelectedValue 0.
/// </summary>
[AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
public class CustomDropDownPropertyAttribute : PropertyAttribute {

    /// <summary>
    /// Marks a property as a custom drop down list
    /// </summary>
    /// <param name="key">Name of the drop down.</param>
    /// <param name="value">ID of the default value in the drop down</param>
    public CustomDropDownPropertyAttribute(string key, int value){
        SelectedKey = key;
        SelectedValue = value;
    }

    public CustomDropDownPropertyAttribute() {
        
    }

    public string SelectedKey { get; private set; }
    public int SelectedValue { get; private set;  }
}
