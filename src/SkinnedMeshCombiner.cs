/*
 * Merges the enabled skinned meshes under this object that share one material into a single
 * SkinnedMeshRenderer on this object. It builds one bone list, rewrites each vertex's bone indices
 * into that list, combines the meshes in world space, and disables the source renderers.
 * GetComponentsInChildren includes this object, so an enabled renderer already here is merged too
 * and then reused as the output.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinnedMeshCombiner : MonoBehaviour {

    Material baseMat;
    SkinnedMeshRenderer newSkin;
    List<SkinnedMeshRenderer> smRenderers;
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Combine() {
        smRenderers = new List<SkinnedMeshRenderer>();
        List<Transform> bones = new List<Transform>();
        List<BoneWeight> boneWeights = new List<BoneWeight>();
        List<CombineInstance> ciList = new List<CombineInstance>();

        SkinnedMeshRenderer[] smr = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        print(smr.Length);
        foreach (SkinnedMeshRenderer smRenderer in smr) {
            if (smRenderer.enabled) {
                // The first enabled renderer sets baseMat. The field keeps its value between
                // calls, so later calls merge only renderers that use the same shared material.
                if(baseMat == null) {
                    print(smRenderer.name);
                    baseMat = smRenderer.sharedMaterial;
                }
                if (smRenderer.sharedMaterial == baseMat) {
                    print(smRenderer.name);
                    smRenderers.Add(smRenderer);
                }
            }
        }

        int subMeshCount = 0;
        foreach(SkinnedMeshRenderer renderer in smRenderers) {
            subMeshCount += renderer.sharedMesh.subMeshCount;
        }

        int[] indices = new int[subMeshCount];
        for(int i = 0; i < smRenderers.Count; i++) {
            SkinnedMeshRenderer smRenderer = smRenderers[i];
            foreach (Transform bone in smRenderer.bones) {
                if (!bones.Contains(bone)) bones.Add(bone);
            }

            //Copy bone weights from every renderer
            BoneWeight[] newBoneWeights = smRenderer.sharedMesh.boneWeights;
            foreach (BoneWeight bWeight in newBoneWeights) {
                BoneWeight copyWeight = bWeight;
                // Local bone indices are remapped into the combined list: if a renderer's bones
                // are [A, B] and the list is [X, A, B], local index 1 (B) becomes 2. Weights are
                // appended in renderer order, matching the vertex order of the combined mesh.
                copyWeight.boneIndex0 = bones.IndexOf(smRenderer.bones[bWeight.boneIndex0]);
                copyWeight.boneIndex1 = bones.IndexOf(smRenderer.bones[bWeight.boneIndex1]);
                copyWeight.boneIndex2 = bones.IndexOf(smRenderer.bones[bWeight.boneIndex2]);
                copyWeight.boneIndex3 = bones.IndexOf(smRenderer.bones[bWeight.boneIndex3]);
                boneWeights.Add(copyWeight);
            }

            //Copy all meshes
            CombineInstance ci;
            ci = new CombineInstance();
            // The mesh is baked with its world matrix, so the combined vertices are in world
            // space, which matches the world-to-local bind poses below.
            ci.transform = smRenderer.transform.localToWorldMatrix;
            ci.mesh = smRenderer.sharedMesh;
            indices[i] = ci.mesh.vertexCount;
            ciList.Add(ci);

            smRenderer.enabled = false; //disable the renderer
        }

        List<Matrix4x4> bindPoses = new List<Matrix4x4>();
        for(int i = 0; i < bones.Count; i++) {
            // Bind poses are taken from the bones as they stand at the moment of combining, so the
            // current pose becomes the rest pose.
            bindPoses.Add(bones[i].worldToLocalMatrix);
        }

        
        
        newSkin = gameObject.GetComponent<SkinnedMeshRenderer>();
        if (newSkin == null) newSkin = gameObject.AddComponent<SkinnedMeshRenderer>();
        newSkin.enabled = true;
        newSkin.sharedMesh = new Mesh();
        // mergeSubMeshes true gives one submesh for the single material, and useMatrices true
        // applies each CombineInstance transform.
        newSkin.sharedMesh.CombineMeshes(ciList.ToArray(), true, true);
        newSkin.bones = bones.ToArray();
        newSkin.material = baseMat;
        newSkin.sharedMesh.boneWeights = boneWeights.ToArray();
        newSkin.sharedMesh.bindposes = bindPoses.ToArray();
        newSkin.sharedMesh.RecalculateBounds();
    }
}
