/*
 * Each frame, once the top scene is loaded, moves the first four vertices of the left and right
 * curtain meshes to the local positions of their marker objects, in edit mode as well as play
 * mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CartenController : MonoBehaviour
{

    [SerializeField]
    private GameObject[] leftCurtainVerts;
    [SerializeField]
    private MeshFilter leftCurtainMesh;
    [SerializeField]
    private GameObject[] rightCurtainVerts;
    [SerializeField]
    private MeshFilter RightCurtainMesh;
    [SerializeField]
    private TopSceneController topCtrl;


    void Update()
    {
        if (!topCtrl.isLoaded)
        {
            return;
        }
        // Mesh.vertices returns a copy, so these arrays are edited and then assigned back below.
        // Both meshes and both marker arrays need at least four entries.
        var leftVerts = this.leftCurtainMesh.mesh.vertices;
        var rightVerts = this.RightCurtainMesh.mesh.vertices;
        for (int i = 0; i < 4; ++i)
        {
            leftVerts[i] = this.leftCurtainVerts[i].transform.localPosition;
            rightVerts[i] = this.rightCurtainVerts[i].transform.localPosition;
        }

        this.leftCurtainMesh.mesh.vertices = leftVerts;
        this.RightCurtainMesh.mesh.vertices = rightVerts;

        this.leftCurtainMesh.mesh.RecalculateBounds();
        this.RightCurtainMesh.mesh.RecalculateBounds();
    }

}
