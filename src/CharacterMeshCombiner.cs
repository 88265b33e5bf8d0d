using UnityEngine;
using System.Collections.Generic;


//  helper class that can combine skinned mesh accessory objects with the modular character parts to all be considered as one skinned mesh renderer
public class CharacterMeshCombiner : MonoBehaviour
{
    // Create combined mesh for list of Skinned Mesh Renderers and Output they to outputObject
    static public SkinnedMeshRenderer CombineSkinnedMeshes(List<SkinnedMeshRenderer> skinnedMeshRenderers, GameObject outputObject)
    {
        //  reset the position of the origin object to 0,0,0
        Vector3 origPos = outputObject.transform.position;
        // The output object is moved to the origin during the merge and origPos is written
        // back once the merged renderer is built.
        outputObject.transform.position = Vector3.zero;
        //  material of the skinned mesh
        Material meshMaterial = null;
        //  reference object skinned mesh renderer
        SkinnedMeshRenderer refSkinnedMeshRenderer = null;

        //  list of skinned mesh renderer
        List<SkinnedMeshRenderer> skinnedMeshRendererFiltered = new List<SkinnedMeshRenderer>();
        //  new list of bones for use later
        List<Transform> bonesList = new List<Transform>();
        //  new list of bone weights for use later
        List<BoneWeight> boneWeightsList = new List<BoneWeight>();
        //  new list of combined instances for combining later
        List<CombineInstance> combineInstanceList = new List<CombineInstance>();
        
        //  get all the skinned mesh renderes and sort it
        foreach (SkinnedMeshRenderer smRenderer in skinnedMeshRenderers)
        {
            //  initializes the skinned mesh material
            if (meshMaterial == null)
            {
                meshMaterial = smRenderer.sharedMaterial;
            }
            
            //  checling if the skinned mesh has the same material as the other skinned meshes. Just ignore if no, can be useful later
            if (smRenderer.sharedMaterial == meshMaterial)
            {
            }

            // Every renderer is kept whatever its material; only the first renderer's material is
            // used for the merged result.
            skinnedMeshRendererFiltered.Add(smRenderer);
        }

        //  loop through the mesh number
        int combinedMeshNo = 0;
        foreach (SkinnedMeshRenderer smRenderer in skinnedMeshRendererFiltered)
        {
            // This sums submesh counts, but the array built from it is filled with one vertex
            // count per renderer and is never read afterwards.
            combinedMeshNo += smRenderer.sharedMesh.subMeshCount;
        }

        //  new array for storing the number in 
        int[] meshIndices = new int[combinedMeshNo];


        //  loop through all the skinned mesh filters
        for (int j = 0; j < skinnedMeshRendererFiltered.Count; j++)
        {
            //  get each skinned mesh renderer
            SkinnedMeshRenderer smRenderer = skinnedMeshRendererFiltered[j];

            //  adding bones to list
            foreach (Transform bone in smRenderer.bones)
            {
                // Bones shared between parts are added only once, so the merged renderer gets one
                // skeleton with no repeated transforms.
                if (!bonesList.Contains(bone))
                {
                    bonesList.Add(bone);
                }
            }

            //  get all the bone weights from the skinned mesh renderer
            BoneWeight[] meshBoneWeights = smRenderer.sharedMesh.boneWeights;
            // adding bone weights
            foreach (BoneWeight bw in meshBoneWeights)
            {
                BoneWeight meshBoneWeight = bw; // somehow get back to the exiting transform order instead to create new
                // Bone indices point into each part's own bone array, so they are remapped into
                // the shared list. For example, if a part's bone 2 sits at shared index 5, index 2
                // becomes 5.
                meshBoneWeight.boneIndex0 = bonesList.IndexOf(smRenderer.bones[bw.boneIndex0]);
                meshBoneWeight.boneIndex1 = bonesList.IndexOf(smRenderer.bones[bw.boneIndex1]);
                meshBoneWeight.boneIndex2 = bonesList.IndexOf(smRenderer.bones[bw.boneIndex2]);
                meshBoneWeight.boneIndex3 = bonesList.IndexOf(smRenderer.bones[bw.boneIndex3]);
                boneWeightsList.Add(meshBoneWeight);
            }

            CombineInstance combineInstance = new CombineInstance();
            // The world matrix is baked into the vertices; since the output object now sits at the
            // origin, world space and its local space match.
            combineInstance.transform = smRenderer.transform.localToWorldMatrix;
            combineInstance.mesh = smRenderer.sharedMesh;
            meshIndices[j] = combineInstance.mesh.vertexCount;
            combineInstanceList.Add(combineInstance);

            //  disable skinned mesh renderer
            smRenderer.enabled = false;
        }

        //  get all the bones as matrix4x4
        List<Matrix4x4> bindPoseList = new List<Matrix4x4>();
        for (int mm = 0; mm < bonesList.Count; mm++)
        {
            // Bind poses are taken from each bone's current world-to-local matrix, so the parts
            // must already be in their bind pose when this runs.
            bindPoseList.Add(bonesList[mm].worldToLocalMatrix);
        }

        //  create a new skinned mesh renderer, or reuse the one the output object already has
        refSkinnedMeshRenderer = outputObject.GetComponent<SkinnedMeshRenderer>();
        if (refSkinnedMeshRenderer == null) refSkinnedMeshRenderer = outputObject.AddComponent<SkinnedMeshRenderer>();
        refSkinnedMeshRenderer.enabled = true;
        //  set the shared mesh as a new mesh
        refSkinnedMeshRenderer.sharedMesh = new Mesh();
        //  combine meshes
        refSkinnedMeshRenderer.sharedMesh.CombineMeshes(combineInstanceList.ToArray(), true, true);
        //  set character bones to the bones list
        refSkinnedMeshRenderer.bones = bonesList.ToArray();
        // Assigning .material creates an instance of the first renderer's material; with no
        // renderers passed in it stays null.
        refSkinnedMeshRenderer.material = meshMaterial;
        //  set bone weights to the bones weight list
        refSkinnedMeshRenderer.sharedMesh.boneWeights = boneWeightsList.ToArray();
        //  recalculate the bind pose
        refSkinnedMeshRenderer.sharedMesh.bindposes = bindPoseList.ToArray();
        //  recalculate meshes bounds
        refSkinnedMeshRenderer.sharedMesh.RecalculateBounds();

        //  put the output object back where it was
        outputObject.transform.position = origPos;

        return refSkinnedMeshRenderer;
    }
}
