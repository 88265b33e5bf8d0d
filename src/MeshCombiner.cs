using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Merges many building meshes into fewer combined meshes so they draw in fewer calls.
/// </summary>
public class MeshCombiner {

    /// <summary>
    /// Static method to combine meshes
    /// </summary>
    /// <param name="renderers">The list of all the renderers meshes</param>
    /// <param name="outputObject">The gameObject to output the new mesh to</param>
    /// <returns></returns>
    public static MeshRenderer CombineMeshes(List<MeshRenderer> renderers, GameObject outputObject) {
        if (renderers.Count <= 0 || !outputObject) {
            return null;
        }

        List<MeshFilter> allMeshFilter = new List<MeshFilter>();

        foreach (MeshRenderer r in renderers) {
            if (!r) {
                continue;
            }

            MeshFilter mFilter = r.GetComponent<MeshFilter>();
            if (mFilter) {
                allMeshFilter.Add(mFilter);
            }
        }

        //Add renderer and filter and mesh to output object
        MeshRenderer outRender = outputObject.AddComponent<MeshRenderer>();
        // The combined vertices are baked in world space, so the output object should sit at the
        // origin with no rotation or scale.
        MeshFilter outFilter = outputObject.AddComponent<MeshFilter>();
        outFilter.mesh = new Mesh();
        Mesh mesh = outFilter.mesh;

        //Apply new material for this combined mesh
        Material mat = null;
        // Only the first renderer's material is applied, so every mesh in one call is drawn with
        // that single material.
        MeshRenderer defaultRender = renderers[0].GetComponent<MeshRenderer>();
        if(defaultRender) {
            mat = defaultRender.material;
        }

        //Combine all filters into one 
        List<CombineInstance> comInstance = new List<CombineInstance>();
        foreach (MeshFilter m in allMeshFilter) {
            CombineInstance com = new CombineInstance();
            com.mesh = m.sharedMesh;
            // Baking each mesh's local-to-world matrix keeps every piece where it stood in the
            // world.
            com.transform = m.transform.localToWorldMatrix;
            comInstance.Add(com);
        }

        //Combine into new mesh
        outFilter.mesh.CombineMeshes(comInstance.ToArray());
        outRender.material = mat;

        //Return new mesh renderer
        return outRender;
    }

    /// <summary>
    /// Combine a large number of mesh reners. Limit is needed to CombineMeshes has a vertex limit per mesh
    /// </summary>
    /// <param name="renderers">Mesh renderers</param>
    /// <param name="objectName">The base object name</param>
    /// <returns></returns>
    public static List<MeshRenderer> CombineMeshesVertexLimit(List<MeshRenderer> renderers, string objectName) {
        List<MeshRenderer> results = new List<MeshRenderer>();

        //Create a list of each list that contains only vertex limit
        List<List<MeshRenderer>> limitedCombines = new List<List<MeshRenderer>>();
        List<MeshRenderer> currentList = new List<MeshRenderer>();

        // This stays below the 65535 vertex limit of Unity's default 16-bit index format. Each
        // chunk becomes one combined mesh.
        int vertMax = 55000;

        //Loop through each renderer and add to current list. If the total vert count at that list is hit then close off and add new list
        for(int i = 0; i < renderers.Count; i++) {
            MeshRenderer render = renderers[i];

            //Add to list if the mesh are valid
            if(render != null) {
                currentList.Add(render);
            }

            if(currentList.Count > 0) {
                bool closeOff = false;

                //If current list is over max. Close off
                if(VertexCount(currentList) >= vertMax) {
                    closeOff = true;
                } else if (i == renderers.Count - 1) { //If last item. Close Off
                    closeOff = true;
                }

                //Close off
                if(closeOff) {
                    //Add to limited list
                    List<MeshRenderer> cLimit = new List<MeshRenderer>();
                    cLimit.AddRange(currentList);
                    limitedCombines.Add(cLimit);
                    currentList.Clear();
                }
            }
        }

        //Now combine each limit combine
        int count = 0;
        foreach(List<MeshRenderer> list in limitedCombines) {

            //Create new object
            GameObject newObject = new GameObject(objectName + count.ToString());
            // Baked vertices are already in world space, so an identity transform keeps them in
            // place.
            newObject.transform.position = Vector3.zero;
            newObject.transform.rotation = Quaternion.identity;

            //Combine meshes into this new object
            results.Add(MeshCombiner.CombineMeshes(list, newObject));
            count++;
        }

        return results;
    }

    /// <summary>
    /// Entries must be non-null. A renderer with no filter or no mesh adds zero.
    /// </summary>
    public static int VertexCount(List<MeshRenderer> renderers) {
        int count = 0;
        foreach(MeshRenderer ren in renderers) {
            MeshFilter fil = ren.gameObject.GetComponent<MeshFilter>();
            if(fil && fil.sharedMesh != null) {
                count += fil.sharedMesh.vertexCount;
            }
        }

        return count;
    }
}
