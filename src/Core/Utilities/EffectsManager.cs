/*
 * Spawns particle effects by name. Awake indexes the inspector-assigned spawners into a lookup and
 * publishes the component through the static instance. SpawnParticleEffect reads a spawner's
 * prefab, offset and lifetime to place a copy, optionally parent it and destroy it after a delay.
 * For the MoneyBlast effect it also adds a money label on the world canvas.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 特效管理
/// </summary>
namespace Core.Utilities
{
    public class EffectsManager : MonoBehaviour
    {
        public static EffectsManager instance;

        public Canvas GameWorldCanvas;
        public GameObject TextPrefab;

        public ParticleSpawner[] ParticleSpawners;
        private Dictionary<ParticleName, ParticleSpawner> spawnersDic;

        private void Awake()
        {
            instance = this;
            spawnersDic = new Dictionary<ParticleName, ParticleSpawner>();
            for (int i = 0; i < ParticleSpawners.Length; i++)
            {
                // When two spawners share a name, the first one in the array wins and later ones
                // are ignored.
                if (!spawnersDic.ContainsKey(ParticleSpawners[i].name))
                {
                    spawnersDic.Add(ParticleSpawners[i].name, ParticleSpawners[i]);
                }
            }
        }
        // Start is called before the first frame update
        void Start()
        {

        }

        Vector3 spawnPosition = Vector3.zero;
        // 创造粒子
        public void SpawnParticleEffect(Transform parent, ParticleName name, bool isFlow, string money = "0")
        {
            // A name with no registered spawner throws KeyNotFoundException here; the effect keeps
            // the prefab's own rotation rather than the parent's.
            spawnPosition = parent.transform.position + spawnersDic[name].offset;
            GameObject effect = Instantiate(spawnersDic[name].prefab, spawnPosition, spawnersDic[name].prefab.transform.rotation);
            if (isFlow)
            {
                effect.transform.SetParent(parent);
            }
            effect.name = "PE_" + name;
            // A lifetime of 0 means the effect is not scheduled for destruction here and stays
            // alive.
            if (spawnersDic[name].lifetime != 0)
            {
                Destroy(effect, spawnersDic[name].lifetime);
            }
            if (name == ParticleName.MoneyBlast)
            {
                GameObject txt = Instantiate(TextPrefab);
                txt.GetComponent<ParticleText>().SetTextData(money, effect.transform, GameWorldCanvas.GetComponent<RectTransform>());
                // Passing false keeps the text's local layout values instead of its world position
                // when it is moved under the canvas.
                txt.transform.SetParent(GameWorldCanvas.transform, false);
            }
        }
    }
}
