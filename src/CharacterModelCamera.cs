/*
 * Builds a display copy of a character under the content object. It instantiates the model, moves
 * it to the configured layer and gives its Animator the character's controller with the
 * CharacterState behaviours removed. It then resets the local pose, adds a constant highlight and
 * strips a TaskLighter. Finally it reads the Ammo's toolObj field by reflection and, when a tool
 * object exists, deletes the copy's child that has the same name as that tool's model instance.
 */
using UnityEngine;
using System;
using System.Reflection;
using HighlightingSystem;

public class CharacterModelCamera : MonoBehaviour {
    [SerializeField]
    GameObject content;
    [SerializeField]
    string characterLayer;

    public void Ctor(Character character) {
        var characterInstance = (GameObject)Instantiate(character.Model);
        characterInstance.SetParent(content);
        characterInstance.SetLayerRecursively(characterLayer);
        var animator = characterInstance.GetComponent<Animator>();
        animator.runtimeAnimatorController = (RuntimeAnimatorController)character.Entity.Description.animatorController;
        // Every CharacterState behaviour is removed from the copy's state machine, so the copy
        // plays its animations without that state logic.
        animator.GetBehaviours<CharacterState> ().ForEach ((state) => {
            Destroy(state);
        });
        characterInstance.transform.localPosition = Vector3.zero;
        characterInstance.transform.localEulerAngles = Vector3.zero;
        characterInstance.AddComponent<Highlighter>().ConstantOn(B.gameSettings.visual.selection.HighlightCharacterColor, 0.25f);
        DestroyUnnecessaryComponent(typeof(TaskLighter), characterInstance);
		
		BindingFlags bindings = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;
		
        // Both toolObj and modelInstance are looked up by name with these flags, so they are found
        // whether they are public or private.
        FieldInfo toolObjField = character.Ammo.GetType().GetField("toolObj", bindings);
        var toolObj = toolObjField.GetValue(character.Ammo) as WeaponToolObject;
		
		if(toolObj != null)
		{
			var toolModel = (GameObject)toolObj.GetType().GetField("modelInstance", bindings).GetValue(toolObj);
			
	        // The copy's child is matched by the tool model's name, not by reference.
	        var parentTool = characterInstance.transform.FindChildRecursively(toolModel.name);
	        if(parentTool != null)
	        {
	            Destroy(parentTool.gameObject);
	        }
		}
    }

    /// <summary>
    /// Destroys only the first component of the given type found on the model or its children,
    /// inactive ones included.
    /// </summary>
    void DestroyUnnecessaryComponent(Type type, GameObject model)
    {
        var component = model.GetComponentInChildren(type, true);
        if (component != null)
        {
            Destroy(component);
        }
    }
}
