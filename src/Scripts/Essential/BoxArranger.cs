using UnityEngine;

/// <summary>
/// Deals the boxes of a new level at random free spots of the floor
/// </summary>
public class BoxArranger : MonoBehaviour
{
    #region Public Voids
    /// <summary>
    /// Place n boxes of random types on whole units, wholly on the floor, apart from each other and from the lifter
    /// </summary>
    /// <param name="n"></param>
    public void Arrange(int n)
    {
        GameManager gameManager = GetComponent<GameManager>();

        for (int i = 0; i < n; i++)
        {
            BoxType boxType = gameManager.BoxTypes[Random.Range(0, gameManager.BoxTypes.Length)];

            //Farthest whole units from the floor's centre at which the box stays wholly on the floor
            int xMax = (int)(gameManager.Floor.localScale.x / 2.0f - boxType.Size.x / 2.0f);
            int zMax = (int)(gameManager.Floor.localScale.z / 2.0f - boxType.Size.z / 2.0f);

            Vector3 position;

            do
            {
                position = new Vector3(gameManager.Floor.position.x + Random.Range(-xMax, xMax + 1), 0,
                    gameManager.Floor.position.z + Random.Range(-zMax, zMax + 1));
            }
            while (Physics.CheckBox(position + boxType.CenterFix, boxType.HalfSize + Vector3.one, Quaternion.identity,
                gameManager.BoxesLayer | gameManager.LifterLayer));

            Transform box = Instantiate(boxType.Prefab, position, Quaternion.identity, gameManager.BoxesParent).transform;

            box.name = "B" + i;
            box.gameObject.layer = 8;

            gameManager.BoxesList.Add(box);
            gameManager.BoxesTypeIds[i] = boxType.Id;
        }
    }
    #endregion
}
