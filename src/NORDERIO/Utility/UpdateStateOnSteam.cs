/*
 * Each time the component is enabled, it activates every object in one inspector list and
 * deactivates every object in the other. No condition is checked first.
 */
using UnityEngine;

namespace NORDERIO.Utility
{
    public class UpdateStateOnSteam : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] m_enableOnSteam;
        [SerializeField]
        private GameObject[] m_disableOnSteam;

        private void OnEnable()
        {
            for (int i = 0; i < m_enableOnSteam.Length; i++)
            {
                m_enableOnSteam[i].SetActive(true);
            }

            for (int i = 0; i < m_disableOnSteam.Length; i++)
            {
                m_disableOnSteam[i].SetActive(false);
            }
        }
    }
}
