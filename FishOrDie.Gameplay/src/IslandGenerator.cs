/*
 * Builds an island GameObject over several frames. Create registers an empty, not-Ready Island at
 * its world origin. Build then gets heights, alphas and placements from IslandBake, on a worker
 * Task unless Synchronous is set, and turns them into Unity objects one step at a time. Every step
 * ends with Tick and a yield, and after each yield the build stops if the island has been
 * destroyed. Far islands finish once the terrain and its height sync are done. Full islands go on
 * to the hut, piers, spawns, landmarks, ring decorations and props, and long loops are split by a
 * FrameBudget. Ready and World.RaiseReady come only at the very end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using FishOrDie.Core.Net;
using FishOrDie.Core.Sim;
using UnityEngine;
using UnityEngine.Rendering;
using Random = System.Random;

namespace FishOrDie.Gameplay
{
    /// <summary>
    /// 島を組み上げるコルーチン。
    /// 算出（高さ・アルファ・駒の配置）は Core の IslandBake が担い、別スレッドで走らせる。
    /// この層はその結果を Unity の作る順（TerrainData → Terrain → 高さ同期 → 小屋 → 桟橋 → 出現点 →
    /// ランドマーク → 装飾 → 植生）に流し、1フレームの予算ごとに区切る。
    /// </summary>
    public static class IslandGenerator
    {
        /// <summary>1F予算（ms）。計測の足し上げと同じ単位。</summary>
        public const float FrameBudgetMs = 2.5f;

        /// <summary>近景（Full）と遠景（Far）の解像度。</summary>
        public const int FullHeightRes = 257;
        public const int FullAlphaRes = 256;
        public const int FullBaseMapRes = 256;

        public const int FarHeightRes = 65;
        public const int FarAlphaRes = 64;
        public const int FarBaseMapRes = 64;

        public const float FullPixelError = 5f;
        public const float FarPixelError = 20f;
        public const float BasemapDistanceM = 600f;

        /// <summary>
        /// true のとき、1ステップごとの所要（ms）を FrameCostsMs に積む。
        /// </summary>
        public static bool RecordTimings;
        /// <summary>
        /// Holds one entry per Tick, in milliseconds since the previous Tick. It is cleared at the
        /// start of each Build and is shared by every build running at the same time.
        /// </summary>
        public static readonly List<float> FrameCostsMs = new List<float>();
        public static double LastBuildMs;   // 創り始めてから Ready までの所要（本番でも取る）

        /// <summary>
        /// Time of the last Tick, shared by all builds. Tick subtracts it to get each step's cost.
        /// </summary>
        private static double _mark;

        /// <summary>土地を即座に場に据えてから作る。中身はコルーチンなのでテレインはここには出来ない。</summary>
        public static Island Begin(in IslandInfo info, IslandLod lod, Transform parent, MonoBehaviour host)
        {
            // If host is null, no coroutine is started, so the island stays registered but never
            // becomes Ready.
            var isl = Create(info, lod, parent);
            if (host != null) host.StartCoroutine(Build(isl));
            return isl;
        }

        /// <summary>
        /// 同期テスト用: コルーチンを末尾まで回す。本番パスは Begin。
        /// </summary>
        public static Island BuildImmediate(in IslandInfo info, IslandLod lod, Transform parent)
        {
            var isl = Create(info, lod, parent);
            // Synchronous makes Build run IslandBake inline and use an unlimited FrameBudget, so
            // no step waits on a Task or on the clock.
            isl.Synchronous = true;
            var it = Build(isl);
            // Each yield of null just advances the enumerator here, so the whole build finishes
            // inside this call.
            while (it.MoveNext()) { }
            return isl;
        }

        private static Island Create(in IslandInfo info, IslandLod lod, Transform parent)
        {
            var host = new GameObject($"Island_{info.CellX}_{info.CellZ}_{info.Seed}");
            if (parent != null) host.transform.SetParent(parent, false);
            var origin = new Vector3(info.OriginX, 0f, info.OriginZ);
            host.transform.position = origin;

            var isl = host.AddComponent<Island>();
            isl.IslandId = info.Id;
            isl.Seed = info.Seed;
            isl.IslandName = info.Name;
            isl.Cx = info.CellX;
            isl.Cz = info.CellZ;
            isl.Origin = origin;
            isl.Params = IslandParams.FromSeed(info.Seed);
            isl.Lod = lod;
            isl.Ready = false;
            // The island is registered before any terrain exists, so anything that finds it
            // through World must check Ready.
            World.Register(isl);
            return isl;
        }

        public static IEnumerator Build(Island island)
        {
            // The comparison uses Unity's object equality, so it also catches an Island whose
            // GameObject was destroyed. The same check after every yield stops the build partway
            // through.
            if (island == null) yield break;

            double t0 = FrameBudget.NowMs; _mark = t0;
            if (RecordTimings) FrameCostsMs.Clear();

            bool full = island.Lod == IslandLod.Full;
            int heightRes = full ? FullHeightRes : FarHeightRes;
            int alphaRes = full ? FullAlphaRes : FarAlphaRes;
            var p = island.Params;

            // 算出はすべて IslandBake の純計算。同期モードではその場で、それ以外は Task で別スレッドに出す。
            IslandBake bake;
            // The bake is a pure computation from the params and resolutions, which is what lets
            // it run off the Unity thread.
            if (island.Synchronous)
            {
                bake = IslandBake.Run(in p, heightRes, alphaRes, full);
            }
            else
            {
                Task<IslandBake> task = Task.Run(() => IslandBake.Run(in p, heightRes, alphaRes, full));
                // Polls the Task once per frame. Unity objects are only touched after it
                // completes.
                while (!task.IsCompleted)
                {
                    Tick();
                    yield return null;
                    if (island == null) yield break;
                }
                // Ready is cleared before the Task's exception is rethrown, so a failed bake never
                // reports the island as ready.
                if (task.IsFaulted) { island.Ready = false; throw task.Exception; }
                bake = task.Result;
            }
            if (island == null) yield break;
            Tick();
            yield return null;
            if (island == null) yield break;

            // ----- テレイン本体（Unity スレッド・予算内） -----
            var data = new TerrainData { name = $"IslandTerrain_{island.Seed}" };
            data.heightmapResolution = heightRes;
            data.size = new Vector3(IslandShape.SizeM, IslandShape.HeightRangeM, IslandShape.SizeM);
            // The delayed-LOD setter skips the terrain's LOD and collider update. SyncHeightmap
            // further down completes it.
            data.SetHeightsDelayLOD(0, 0, bake.Heights);
            island.Data = data;
            Tick();
            yield return null;
            if (island == null) yield break;

            // レイヤーは SetAlphamaps より先に置く（置く順）。
            data.terrainLayers = WorldAssets.Layers(p.Biome);
            data.alphamapResolution = alphaRes;
            data.baseMapResolution = full ? FullBaseMapRes : FarBaseMapRes;
            data.SetAlphamaps(0, 0, bake.Alphas);
            Tick();
            yield return null;
            if (island == null) yield break;

            var go = Terrain.CreateTerrainGameObject(data);
            go.name = "Terrain";
            go.transform.SetParent(island.transform, true);
            // Unity places a terrain by its corner, so shifting by half the size centres the
            // island on Origin. The terrain's base sits at IslandShape.FloorM.
            go.transform.position = island.Origin + new Vector3(-Island.HalfSizeM, IslandShape.FloorM, -Island.HalfSizeM);
            var t = go.GetComponent<Terrain>();
            t.drawInstanced = true;
            t.heightmapPixelError = full ? FullPixelError : FarPixelError;
            t.basemapDistance = BasemapDistanceM;
            t.materialTemplate = WorldAssets.TerrainLit;
            // Auto-connect is turned off so that neighbouring island terrains are never stitched
            // together.
            t.allowAutoConnect = false;
            t.groupingID = 0;
            // Only near islands cast shadows, which matches the far islands having a lower
            // resolution and a larger pixel error.
            t.shadowCastingMode = full ? ShadowCastingMode.On : ShadowCastingMode.Off;

            if (!full)
            {
                World.SafeDestroy(go.GetComponent<TerrainCollider>());     // 遠景は視覚のみ
            }
            island.Terrain = t;
            Tick();
            yield return null;
            if (island == null) yield break;

            // ハイトマップの同期（コライダ用）
            data.SyncHeightmap();
            Tick();
            yield return null;
            if (island == null) yield break;

            // 遠景は地形だけで仕上げる
            if (!full)
            {
                island.Ready = true;
                LastBuildMs = FrameBudget.NowMs - t0;
                World.RaiseReady(island);
                yield break;
            }

            // ---------- 小屋 ----------
            p.HutLocal(out float hx, out float hy, out float hz);
            var hutPos = island.Origin + new Vector3(hx, hy, hz);
            HutBuilder.Build(island.transform, hutPos, p.HutYawDeg);
            Tick();
            yield return null;
            if (island == null) yield break;

            // ---------- 桟橋と釣り場 ----------
            var profile = p.Profile;
            IslandArt.BiomeArt art = IslandArt.For(p.Biome);
            // The seed is mixed with a constant so this stream is fixed per island. The pier, yard
            // and beach steps draw from it in that order, so changing how many draws any of them
            // makes shifts every placement after it.
            var rng = new Random(unchecked((int)island.Seed ^ 739982445));
            var spotsRoot = new GameObject("Spots").transform;
            spotsRoot.SetParent(island.transform, false);
            GameObject pierGo = WorldAssets.PierTemplate(profile.PierStraights);
            // Distance along the pier's local z to its end, which grows 6 m per straight section.
            // For example, 3 straights give 5.5 + 12 = 17.5.
            float pierEnd = 5.5f + 6f * (profile.PierStraights - 1);
            var budget = NewBudget(island);

            foreach (int spotIndex in profile.Piers)
            {
                p.PierLocal(spotIndex, out float px, out float pz);
                var pier = UnityEngine.Object.Instantiate(pierGo, spotsRoot);
                pier.name = $"Pier{spotIndex}";
                var dir = new Vector3(px, 0f, pz);
                // The pier faces away from the island centre. If the spot lies almost on the
                // origin, it falls back to +z so LookRotation gets a usable vector.
                dir = dir.sqrMagnitude > 1e-4f ? dir.normalized : Vector3.forward;
                pier.transform.SetPositionAndRotation(island.Origin + new Vector3(px, 0f, pz),
                    Quaternion.LookRotation(dir, Vector3.up));
                var spot = pier.AddComponent<FishingSpot>();
                // The spot id is the pier's index in the profile, cast to ushort.
                spot.spotId = (ushort)spotIndex;
                spot.radius = 6f;
                spot.Island = island;
                island.Spots.Add(spot);

                // 桟橋先端の左右の飾り
                for (int side = 0; side < 2; side++)
                {
                    string head = art.PierHead[rng.Next(art.PierHead.Length)];
                    float w = side == 0 ? -1.6f : 1.6f;
                    Dress(head, pier.transform,
                        new Vector3(w, IslandArt.PierDeckM, pierEnd + 0.4f + (float)rng.NextDouble()), (float)rng.NextDouble() * 360f);
                }
                // 桟橋の先の沖合の飾り
                for (int k = 0; k < 2; k++)
                    Dress(art.Offshore[(k + spotIndex) % art.Offshore.Length], pier.transform,
                        new Vector3(k == 0 ? -9f : 9f, 0f, pierEnd + 10f + 6f * (float)rng.NextDouble()),
                        (float)rng.NextDouble() * 360f);
                // The budget is checked only after a whole pier is dressed. When it runs out, the
                // build yields one frame and starts a fresh budget.
                if (budget.Expired) { Tick(); yield return null; if (island == null) yield break; budget = NewBudget(island); }
            }
            Tick();
            yield return null;
            if (island == null) yield break;

            // ---------- 出現点（小屋の方を向く） ----------
            var spawns = new GameObject("Spawns").transform;
            spawns.SetParent(island.transform, false);
            for (int i = 0; i < 4; i++)
            {
                p.SpawnLocal(i, out float sx, out float sz);
                var sp = island.Origin + new Vector3(sx, 0f, sz);
                // Spawns sit 5 cm above the sampled surface so players don't start inside the
                // ground.
                sp.y = island.SurfaceHeight(sp) + 0.05f;
                var pt = new GameObject($"Spawn{i}"); pt.transform.SetParent(spawns, false);
                var face = hutPos - sp;
                // Flattening the vector to the hut keeps spawn rotations to yaw only.
                face.y = 0f;
                pt.transform.SetPositionAndRotation(sp, Quaternion.LookRotation(face.sqrMagnitude > 1e-4f ? face.normalized : Vector3.forward, Vector3.up));
                pt.tag = "Spawn";
                var point = pt.AddComponent<SpawnPoint>();
                point.index = i; point.Island = island;
                island.Spawns.Add(point);
            }
            Tick();
            yield return null;
            if (island == null) yield break;

            // ---------- ランドマーク ----------
            List<LandmarkPlacement> landmarks = bake.Landmarks;
            for (int n = 0; landmarks != null && n < landmarks.Count; n++)
            {
                LandmarkPlacement lm = landmarks[n];
                var w = island.Origin + new Vector3(lm.X, 0f, lm.Z);
                float s = island.SurfaceHeight(w);
                // Samples four diagonal points 3.5 m out, at 45°, 135°, 225° and 315°. Taking the
                // lowest keeps the landmark's footprint from floating on a slope.
                for (int k = 0; k < 4; k++)
                    s = UnityEngine.Mathf.Min(s, island.SurfaceHeight(w + Quaternion.Euler(0f, 45f + 90f * k, 0f) * (Vector3.forward * 3.5f)));
                w.y = s - 0.1f;          // 周囲の最も低い面より少し沈めて座らせる
                // Dress takes a position local to its parent, so the world point is converted back
                // relative to the island.
                Dress(art.Landmarks[lm.Index], island.transform, w - island.transform.position, lm.YawDeg);
                Tick();
                yield return null;
                if (island == null) yield break;
            }

            // Up to 7 yard pieces are placed 11.5–14 m around the hut. The beach ring below places
            // up to 6 pieces 8–13 m around the spawn centre.
            DressRing(island, art.Yard, rng, hutPos, 11.5f, 14f, 7);
            Tick();
            yield return null;
            if (island == null) yield break;

            DressRing(island, art.Beach, rng, island.Origin + new Vector3(p.SpawnCenterX, 0f, p.SpawnCenterZ),
                      8f, 13f, 6);
            Tick();
            yield return null;
            if (island == null) yield break;

            // ---------- スキャッター（植生など・予算分散） ----------
            var propsRoot = new GameObject("Props").transform;
            propsRoot.SetParent(island.transform, false);
            island.Props = propsRoot;
            List<PropPlacement> props = bake.Props;
            budget = NewBudget(island);

            bool useScatter = IslandArt.ScatterAvailable;
            if (useScatter)
            {
                var scatter = propsRoot.gameObject.AddComponent<PropScatter>();
                scatter.Init(island.Origin, IslandShape.SizeM, LayerMask.NameToLayer("Props"));
                island.Scatter = scatter;
                Material litMat = FodArt.Rarity(0);
                Material windMat = FodArt.Wind ?? litMat;
                int keySalt = unchecked((int)island.Seed);
                // There is one key list per PropKind value. Indexing by (int)pr.Kind relies on the
                // enum values running 0 to Count-1.
                var kindPick = new string[Enum.GetValues(typeof(PropKind)).Length][];
                for (int k = 0; k < kindPick.Length; k++) kindPick[k] = IslandArt.Pick(island.Params.Biome, (PropKind)k, keySalt);

                for (int i = 0; props != null && i < props.Count; i++)
                {
                    PropPlacement pr = props[i];
                    string[] bag = kindPick[(int)pr.Kind];
                    if (bag.Length == 0) continue;
                    // Multiplies the prop index by a constant as a long, keeps the low 32 bits,
                    // then uses bits 16 and up modulo the bag size. This gives a fixed pick per
                    // index. For example, i = 0 always picks bag[0].
                    FodCatalog.Entry e = FodArt.Find(bag[(int)((uint)(i * 2654435761L) >> 16) % bag.Length]);
                    // Props whose catalog entry or scatter mesh is missing are skipped, not
                    // counted as failures.
                    if (e == null || e.scatterMesh == null) continue;

                    Vector3 pos = island.Origin + new Vector3(pr.X, 0f, pr.Z);
                    pos.y = island.SurfaceHeight(pos) - 0.05f;
                    var rot = Quaternion.Euler(0f, pr.YawDeg, 0f);
                    // Cover, shore and reef pieces are drawn without shadows. Every other kind
                    // casts them.
                    bool unlit = pr.Kind == PropKind.Cover || pr.Kind == PropKind.Shore || pr.Kind == PropKind.Reef;
                    scatter.Add(e.scatterMesh, IslandArt.Sways(pr.Kind) ? windMat : litMat,
                                Matrix4x4.TRS(pos, rot, Vector3.one * pr.Scale), castShadows: !unlit);

                    // コライダ付きの部材は、コライダだけを個別に置く
                    if (e.colliders != null && pr.Kind != PropKind.Reef)
                    {
                        var col = UnityEngine.Object.Instantiate(e.colliders, propsRoot);
                        col.transform.SetPositionAndRotation(pos, rot);
                        col.transform.localScale = Vector3.one * pr.Scale;
                    }

                    if (budget.Expired) { Tick(); yield return null; if (island == null) yield break; budget = NewBudget(island); }
                }
            }
            else
            {
                // フォールバック: 旧来の個体スキャッター
                PropSet set = WorldAssets.Props(p.LeafHue);
                for (int i = 0; props != null && i < props.Count; i++)
                {
                    PropPlacement pr = props[i];
                    GameObject prefab;
                    switch (pr.Kind)
                    {
                        case PropKind.Pine: case PropKind.Fringe: prefab = set.Pine; break;
                        case PropKind.Palm: prefab = set.Palm; break;
                        case PropKind.Bush: prefab = set.Bush; break;
                        case PropKind.Rock: prefab = set.Rock; break;
                        default: continue;
                    }
                    var inst = UnityEngine.Object.Instantiate(prefab, propsRoot);
                    Vector3 pos = island.Origin + new Vector3(pr.X, 0f, pr.Z);
                    pos.y = island.SurfaceHeight(pos) - 0.05f;
                    inst.transform.SetPositionAndRotation(pos, Quaternion.Euler(0f, pr.YawDeg, 0f));
                    inst.transform.localScale = Vector3.one * pr.Scale;
                    if (budget.Expired) { Tick(); yield return null; if (island == null) yield break; budget = NewBudget(island); }
                }
            }
            Tick();
            yield return null;
            if (island == null) yield break;

            island.Ready = true;
            LastBuildMs = FrameBudget.NowMs - t0;
            World.RaiseReady(island);
        }

        // ---------------------------------------------------------------

        private static GameObject Dress(string key, Transform parent, Vector3 localPos, float yawDeg)
        {
            GameObject prefab = FodArt.Prefab(key);
            if (prefab == null) return null;
            var go = UnityEngine.Object.Instantiate(prefab, parent, false);
            go.transform.localPosition = localPos;
            go.transform.localRotation = Quaternion.Euler(0f, yawDeg, 0f);
            WorldAssets.SetLayerRecursive(go, LayerMask.NameToLayer("Props"));
            return go;
        }

        private static void DressRing(Island island, string[] keys, Random rng, Vector3 center, float rMin, float rMax, int count)
        {
            IslandParams p = island.Params;
            // Each attempt either skips a point or places one piece. Attempts stop at eight per
            // requested piece; with count 7 that is 56 tries, so a crowded or steep area can end
            // up with fewer pieces.
            for (int i = 0, tries = 0; i < count && tries < count * 8; tries++)
            {
                // Picks a random angle and a radius uniform between rMin and rMax around center.
                float a = (float)(rng.NextDouble() * UnityEngine.Mathf.PI * 2.0);
                float r = UnityEngine.Mathf.Lerp(rMin, rMax, (float)rng.NextDouble());
                var w = center + new Vector3(UnityEngine.Mathf.Cos(a) * r, 0f, UnityEngine.Mathf.Sin(a) * r);
                float lx = w.x - island.Origin.x, lz = w.z - island.Origin.z;
                if (IslandShape.Height(in p, lx, lz) < 0.2f) continue;           // 低すぎる場所には置かない
                if (IslandShape.SlopeDeg(in p, lx, lz) > 18f) continue;
                if (IslandLayout.Excluded(in p, lx, lz)) continue;               // 除外域には置かない
                w.y = island.SurfaceHeight(w) - 0.03f;                           // 地面へ軽く沈めて置く
                // Atan2 of x over z gives a yaw that faces center, and a random ±30° is added on
                // top.
                float yaw = UnityEngine.Mathf.Atan2(center.x - w.x, center.z - w.z) * UnityEngine.Mathf.Rad2Deg + (float)(rng.NextDouble() * 60.0 - 30.0);
                // Keys cycle by the number placed so far, not by attempts, so skipped points don't
                // skip keys.
                Dress(keys[i % keys.Length], island.transform, w - island.transform.position, yaw);
                i++;
            }
        }

        private static FrameBudget NewBudget(Island island)
            => island.Synchronous ? FrameBudget.Unlimited() : FrameBudget.Start(FrameBudgetMs);

        private static void Tick()
        {
            double now = FrameBudget.NowMs;
            // The recorded cost runs from the previous Tick, so it includes any time spent waiting
            // between frames.
            if (RecordTimings) FrameCostsMs.Add((float)(now - _mark));
            _mark = now;
        }
    }
}
