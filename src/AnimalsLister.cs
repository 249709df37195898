/*
 * Builds one AnimalIcon per animal from OwnerManager on Awake, replacing any children already
 * under this object, and tracks which icon is selected so other code can read the chosen animal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Instanciates a collection of AnimalIcon using the data accessed by the OwnerManager
/// </summary>
public class AnimalsLister : MonoBehaviour {

    public AnimalIcon prefab;
    AnimalIcon currentlySelected;


    public UnityEvent selectCallback;

    void Awake() {
        for(int i = transform.childCount - 1; i >= 0; i--) {
            Destroy(transform.GetChild(i).gameObject);
        }

        List<Animal> animals = OwnerManager.Instance.GetAnimals();
        foreach(Animal animal in animals) {
            AnimalIcon iconObj = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
            iconObj.Init(animal, this);
            // A lone animal is selected right away, which also fires selectCallback; with several
            // animals, all start dimmed and none is selected.
            if (animals.Count == 1)
            {
                Select(iconObj);
            }
            else
            {
                iconObj.SelectedFeedback(false);
            }
        }
    }

    public void Select(AnimalIcon i) {
        // Unity's bool conversion of a component is false for a null or destroyed icon.
        if(currentlySelected) {
            currentlySelected.SelectedFeedback(false);
        }
        currentlySelected = i;
        currentlySelected.SelectedFeedback(true);

        selectCallback?.Invoke();
    }

    public Animal GetCurrentAnimal() {
        if(!currentlySelected) {
            return null;
        } else {
            return currentlySelected.animalData;
        }
    }
}
