using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skinned mesh that follows pre-existing bones
/// </summary>
public class CharacterBoneAttachment : MonoBehaviour {

    public SkinnedMeshRenderer rend;
    public List<CharacterBoneAttachment> subAttachments = new List<CharacterBoneAttachment>(); //Other attachments used in tandem
    public List<GameObject> removeBones = new List<GameObject>(); //List of bones that will be removed once attached
    public bool hideHair = false; //Hair mesh will be hidden
    public bool hideFaceHair = false; //Hair on face will be hidden

    //Clone self and attach clone
    public CharacterBoneAttachment CloneAndAttach(Character character) {
        if (character == null || character.rigReference == null)
            return null;

        // The clone spawns at the character's pose before it is bound to the rig.
        CharacterBoneAttachment newAtt = (CharacterBoneAttachment)Object.Instantiate(this, character.myTransform.position, character.myTransform.rotation);
        newAtt.AttachToCharacter(character);

        return newAtt;
    }

    public CharacterBoneAttachment CloneAndAttach(SkinnedMeshRenderer targetRend) {
        if (targetRend == null) {
            return null;
        }

        CharacterBoneAttachment newAtt = (CharacterBoneAttachment)Object.Instantiate(this, targetRend.transform.position, targetRend.transform.rotation);
        newAtt.Attach(targetRend);

        return newAtt;
    }

    //Attach sub attachments
    public List<CharacterBoneAttachment> CloneAndAttachSubs(SkinnedMeshRenderer targetRend) {
        List<CharacterBoneAttachment> atts = new List<CharacterBoneAttachment>();

        foreach (CharacterBoneAttachment att in subAttachments) {
            if (att == null)
                continue;

            // CloneAndAttach returns null for a null target, and such results are removed below.
            atts.Add(att.CloneAndAttach(targetRend));
        }
        atts.RemoveAll(obj => obj == null);

        return atts;
    }

    //Attach to given character
    public bool AttachToCharacter(Character character, bool clone = true) {
        if (character == null || character.rigReference == null) {
            return false;
        }

        Attach(character.rigReference);
        return true;
    }

    //Attach mesh to given mesh
    public void Attach(SkinnedMeshRenderer target) {
        // Binding a renderer to itself is skipped.
        if (rend == null || target == null || rend == target) {
            return;
        }

        List<Transform> transList = new List<Transform>();

        for (int i = 0; i < rend.bones.Length; i++) {
            transList.Add(null);

            // Bones are matched by name. Any bone the target lacks becomes null in the new bone
            // array.
            Transform currentBone = GetBoneFromMesh(rend.bones[i].name, target);

            transList[i] = currentBone;
        }
        rend.bones = transList.ToArray();
        // The root bone comes from the target, so the mesh bounds follow the target skeleton.
        rend.rootBone = target.rootBone;
        rend.transform.parent = transform;

        // The world position is kept while reparenting, then overwritten with the target's own
        // localPosition.
        transform.SetParent(target.transform, true);
        transform.localPosition = target.transform.localPosition;

        //This disables and enables cloth, needed to make it work with different body type
        Cloth cotton = rend.GetComponent<Cloth>();
        if (cotton) {
            cotton.enabled = false;
            cotton.enabled = true;
        }

        // Bones are removed only after the mesh has been rebound to the target's skeleton.
        RemoveBones();
    }

    //Used in dismembering, remove certain bones when attaching mesh
    public void RemoveBones() {
        foreach (GameObject g in removeBones) {
            if (g != null) {
                Destroy(g);
            }
        }
        removeBones.Clear();
    }

    //Get specific bone from given skinned mesh
    public static Transform GetBoneFromMesh(string bone, SkinnedMeshRenderer skinnedMesh) {
        // Null, empty names and a null mesh all give null.
        if (skinnedMesh == null || bone == string.Empty || bone == null)
            return null;

        Transform bTrans = null;

        //Find bone in mesh
        for (int x = 0; x < skinnedMesh.bones.Length; x++) {
            Transform currentBone = skinnedMesh.bones[x];

            // The first bone with a matching name wins, so duplicate names resolve to the earliest
            // one.
            if (currentBone.gameObject.name == bone) {
                bTrans = currentBone;
                break;
            }
        }

        return bTrans;
    }
}
