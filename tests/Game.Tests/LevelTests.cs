using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelTests
    {
        private static T Thing<T>(string name, Vector3 position, LayerEnum? layer = null) where T : Component
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.layer = layer.HasValue ? (int)layer.Value : 0;
            return go.AddComponent<T>();
        }

        private static Collider Body<T>(string name, BasePlayer player, Vector3 position) where T : MonoBehaviour
        {
            Collider collider = Thing<Collider>(name, position, LayerEnum.Player);
            MonoBehaviour body = collider.gameObject.AddComponent<T>();
            body.GetType().GetProperty("Player").SetValue(body, player);
            return collider;
        }

        private static Renderer Shaded(string name)
        {
            Renderer renderer = new GameObject(name).AddComponent<Renderer>();
            renderer.sharedMaterial = new Material((Shader)null);
            return renderer;
        }

        [Fact]
        public void AcidCaveRainsWhileTheButtonIsHeld()
        {
            Main main = Host.StartMain();
            Client client = main.PhotonClient;
            var local = new LocalPlayer { Position = new Vector3(20, 0, 5) };
            var npc = new NpcPlayer { Position = new Vector3(24, 1.5f, 0) };
            var far = new NpcPlayer { Position = new Vector3(4, 0, 0) };
            client.LocalPlayer = local;
            client.Players.AddRange(new BasePlayer[] { local, npc, far });
            ButtonBehaviour button = Thing<ButtonBehaviour>("button", Vector3.zero);
            button.animaButton = button.gameObject.AddComponent<Animation>();
            var alarm = new GameObject("alarm").AddComponent<Animation>();
            var rain = new GameObject("rain").AddComponent<ParticleSystem>();
            var buzzer = new AudioClip();
            var cave = Host.Make<AcidCave>(("button", button), ("alarms", new[] { alarm }), ("rain", new[] { rain }), ("buzzer", buzzer),
                ("damageZone", new Voidzone { center = Vector3.zero, size = new Vector3(10, 4, 0) }), ("greenBG", Shaded("bg")), ("greenProgress", Shaded("progress")));
            cave.transform.position = new Vector3(20, 0, 0);
            Assert.False(rain.emission.enabled);
            Collider ann = Body<AvatarBase>("ann", local, Vector3.zero);

            button.gameObject.SendMessage("OnTriggerEnter", ann);
            Engine.Run(2.9f);
            Assert.Equal(new[] { "push" }, button.animaButton.Played);
            Assert.False(rain.emission.enabled);
            Engine.Run(0.2f);
            Assert.True(rain.emission.enabled);
            Assert.Equal(new[] { "push" }, alarm.Played);
            Assert.Contains(buzzer, button.GetComponent<AudioSource>().OneShots);

            Engine.Run(2f);
            Assert.InRange(100 - npc.Health, 0.15f, 0.35f);
            Assert.Same(local, npc.LastAttacker);
            Assert.InRange(100 - local.Health, 0.15f, 0.35f);
            Assert.Equal(100f, far.Health);

            button.gameObject.SendMessage("OnTriggerExit", ann);
            Engine.Run(2.9f);
            Assert.True(rain.emission.enabled);
            Engine.Run(0.2f);
            Assert.False(rain.emission.enabled);
            Assert.Equal(new[] { "push", "pull" }, alarm.Played);

            button.gameObject.SendMessage("OnTriggerEnter", Body<AvatarBase>("npc", npc, Vector3.zero));
            Engine.Run(1f);
            npc.TakeDamage(null, Vector3.zero, 1000, DamageTypeEnum.Rifle);
            Engine.Run(0.1f);
            Assert.Equal("pull", button.animaButton.Played.Last());
        }

        [Fact]
        public void BigStoneHitsBodiesAndRestartsEffects()
        {
            Host.StartMain();
            BigStoneBehaviour stone = Thing<BigStoneBehaviour>("stone", new Vector3(1, 1, 0));
            var player = new NpcPlayer();
            stone.gameObject.SendMessage("OnTriggerEnter", Body<DamageBody>("body", player, new Vector3(4, 1, 0)));
            Assert.Equal(90f, player.Health);
            Assert.Equal(Vector3.right, player.LastHitDirection);
            Assert.Null(player.LastAttacker);

            Collider rock = Thing<Collider>("rock", Vector3.zero, LayerEnum.Interactive);
            rock.gameObject.AddComponent<BigStoneHit>();
            var sparkObject = new GameObject("spark");
            sparkObject.transform.SetParent(rock.transform);
            Restarts spark = sparkObject.AddComponent<Restarts>();
            stone.gameObject.SendMessage("OnTriggerEnter", rock);
            Assert.True(spark.gameObject.activeSelf);
            Assert.Equal(2, spark.enables);
        }

        private class Restarts : MonoBehaviour
        {
            public int enables;

            void OnEnable()
            {
                enables++;
            }
        }

        private static TrainingDoll Doll()
        {
            var go = new GameObject("doll");
            go.SetActive(false);
            go.AddComponent<Collider>();
            go.AddComponent<Rigidbody>();
            new GameObject("model").AddComponent<Animation>().transform.SetParent(go.transform);
            var arm = new GameObject("arm");
            arm.AddComponent<Rigidbody>();
            arm.AddComponent<BodyRagdoll>();
            arm.transform.SetParent(go.transform);
            TrainingDoll doll = go.AddComponent<TrainingDoll>();
            go.SetActive(true);
            return doll;
        }

        [Fact]
        public void TrainingDollFallsAfterFiveHitsOrAGrenade()
        {
            Host.StartMain();
            TrainingDoll doll = Doll();
            var shooter = new LocalPlayer();
            Animation anima = doll.GetComponentInChildren<Animation>();
            for (int i = 0; i < 4; i++)
            {
                doll.TakeDamage(shooter, Vector3.right, 1, DamageTypeEnum.Rifle, BodyPartEnum.Body, 1);
            }
            Assert.True(doll.Alive);
            Assert.Equal(4, anima.Played.Count(p => p == "maniken_take_damage"));
            Assert.Equal(4f, anima["maniken_take_damage"].speed);

            doll.TakeDamage(shooter, Vector3.right, 1, DamageTypeEnum.Rifle, BodyPartEnum.Body, 1);
            doll.TakeDamage(shooter, Vector3.right, 1, DamageTypeEnum.Rifle, BodyPartEnum.Body, 1);
            Assert.False(doll.Alive);
            Assert.Equal(1, shooter.Score);
            Rigidbody arm = doll.GetComponentsInChildren<Rigidbody>().Last();
            Assert.False(arm.isKinematic);
            Assert.True(doll.GetComponent<Rigidbody>().isKinematic);
            Assert.False(doll.GetComponent<Collider>().enabled);
            Assert.False(anima.enabled);
            Assert.Equal(Vector3.right * 10, arm.Forces.Single().Key);

            TrainingDoll second = Doll();
            second.TakeDamage(new NpcPlayer(), Vector3.zero, 1, DamageTypeEnum.HandGrenade, BodyPartEnum.Head, 1);
            Assert.False(second.Alive);
            Assert.Equal(new Vector3(0, -0.5f, 0), second.GetComponentsInChildren<Rigidbody>().Last().Forces.Single().Value);
        }

        [Fact]
        public void EffectsArePooledAndSoundsFollowTheOption()
        {
            Host.StartMain();
            Options.IsBloodEnabled = false;
            EffectManager.SpawnFleshHit(new Vector2(1, 2), Vector2.zero);
            GameObject hit = EffectPool.Instance.transform.GetChild(0).gameObject;
            Assert.Equal("no_blood(Clone)", hit.name);
            Assert.Equal(new Vector3(1, 2, 1), hit.transform.position);
            Assert.Equal(Vector3.up, hit.transform.forward);
            Options.IsBloodEnabled = true;
            EffectManager.SpawnFleshHit(Vector2.zero, Vector2.right);
            Assert.Equal("meat(Clone)", EffectPool.Instance.transform.GetChild(1).name);

            var decal = new GameObject("decal");
            decal.AddComponent<ProjectorBehaviour>().lifetime = 1;
            EffectPool.Instance.SpawnProjectorNoSpam(decal, new Vector3(1, 1, 6));
            EffectPool.Instance.SpawnProjectorNoSpam(decal, new Vector3(1.2f, 1, 6));
            Transform pool = EffectPool.Instance.transform;
            GameObject first = pool.GetChild(pool.childCount - 1).gameObject;
            Assert.Equal(3, pool.childCount);
            Engine.Run(0.6f);
            EffectPool.Instance.SpawnProjectorNoSpam(decal, new Vector3(1.2f, 1, 6));
            Assert.Equal(4, pool.childCount);
            Engine.Run(2.2f);
            Assert.True(first.activeSelf);
            Engine.Run(0.4f);
            Assert.False(first.activeSelf);
            EffectPool.Instance.SpawnProjectorNoSpam(decal, new Vector3(3, 3, 6));
            EffectPool.Instance.SpawnProjectorNoSpam(decal, new Vector3(3, 3, 6));
            Assert.True(first.activeSelf);
            Assert.Equal(4, pool.childCount);
            int spawned = pool.childCount;
            EffectPool.Instance.SpawnBloodOnWall(new Vector2(5, 5));
            Assert.Equal(spawned + 1, pool.childCount);
            Assert.Equal(new Vector3(5, 5, 6), pool.GetChild(spawned).position);

            var speaker = new GameObject("speaker");
            var clip = new AudioClip();
            Options.SoundEffects = false;
            EffectManager.PlayWorldSoundClip(speaker, clip);
            Assert.Null(speaker.GetComponent<AudioSource>());
            Options.SoundEffects = true;
            EffectManager.PlayWorldSoundClip(speaker, clip, 0.5f);
            AudioSource source = speaker.GetComponent<AudioSource>();
            Assert.Equal((clip, 0.95f, 0.5f), (source.OneShots.Single(), source.spatialBlend, source.volume));
        }

        [Fact]
        public void WeaponsShootFromTheBulletPool()
        {
            Host.StartMain();
            var shooter = new LocalPlayer();
            var grenades = Host.Make<GrenadePrefabInfo>();
            var launcher = Host.Make<LauncherPrefabInfo>(("BulletId", 7));

            grenades.Shoot(new Vector2(1, 2), Vector2.up, shooter, null, 1);
            GrenadeCharge grenade = BulletPool.Instance.GetComponentsInChildren<GrenadeCharge>().Single();
            Assert.Equal((new Vector3(1, 2, 0), Vector2.up, shooter), (grenade.transform.position, grenade.Direction, grenade.Shooter));
            launcher.Shoot(Vector2.zero, Vector2.right, shooter, null, 2);
            Rocket rocket = BulletPool.Instance.GetComponentsInChildren<Rocket>().Single();
            Assert.Equal(2f, rocket.DamageMod);

            grenades.Shoot(Vector2.zero, Vector2.up, shooter, null, 1);
            Assert.Equal(2, BulletPool.Instance.GetComponentsInChildren<GrenadeCharge>().Length);
            rocket.gameObject.SendMessage("OnTriggerEnter", Body<DamageBody>("body", shooter, Vector3.zero));
            Assert.True(rocket.Visible);
            rocket.gameObject.SendMessage("OnTriggerEnter", Thing<Collider>("wall", Vector3.zero));
            Assert.False(rocket.Visible);
            Engine.Run(grenade.fuse + 0.1f);
            Assert.False(grenade.Visible);
            grenades.Shoot(Vector2.zero, Vector2.up, shooter, null, 1);
            Assert.True(grenade.Visible);
            Assert.Equal(3, BulletPool.Instance.transform.childCount);
            Engine.Run(grenade.fuse - 0.1f);
            Assert.True(grenade.Visible);

            var go = new GameObject("gun");
            go.SetActive(false);
            Renderer root = go.AddComponent<Renderer>();
            Renderer body = new GameObject("body").AddComponent<Renderer>();
            Renderer flare = new GameObject("flare").AddComponent<Renderer>();
            body.transform.SetParent(go.transform);
            flare.transform.SetParent(go.transform);
            GunPrefabInfo gun = go.AddComponent<GunPrefabInfo>();
            gun.flares = new[] { flare };
            go.SetActive(true);
            Assert.False(flare.enabled);
            Assert.Equal(new[] { root, body, root }, gun.Renderers.Select(r => r.Renderer));
        }

        [Fact]
        public void JetpackScatterMarksAndArrow()
        {
            Host.StartMain();
            var go = new GameObject("jetpack");
            go.SetActive(false);
            var flame = new GameObject("flame").AddComponent<ParticleSystem>();
            flame.transform.SetParent(go.transform);
            Jetpack jetpack = go.AddComponent<Jetpack>();
            go.SetActive(true);
            Assert.False(go.activeSelf);
            jetpack.SetPower(0.5f);
            Engine.Frame(0.02f);
            Assert.True(go.activeSelf);
            Assert.Equal(0.5f, flame.startSize);
            jetpack.SetPower(0.05f);
            Assert.True(go.activeSelf);
            Engine.Frame(0.02f);
            Assert.False(go.activeSelf);

            Transform up = new GameObject("up").transform;
            Transform down = new GameObject("down").transform;
            var marks = new List<Renderer> { up.gameObject.AddComponent<Renderer>(), down.gameObject.AddComponent<Renderer>() };
            var scatter = Host.Make<ScatterAngleControl>(("itemUp", up), ("itemDown", down), ("render", marks));
            up.SetParent(scatter.transform);
            down.SetParent(scatter.transform);
            scatter.Direction = Vector2.right;
            scatter.Distance = 2;
            scatter.Angle = 120;
            Engine.Frame(0.1f);
            Assert.True(marks.All(r => r.enabled));
            Assert.Equal(90f, scatter.Angle);
            Assert.Equal(2f, up.position.y, 3);
            Assert.Equal(-2f, down.position.y, 3);
            scatter.Angle = 0;
            Engine.Frame(0.1f);
            Assert.True(marks.All(r => !r.enabled));
            scatter.Angle = 30;
            scatter.Distance = 0;
            Engine.Frame(0.1f);
            Assert.True(marks.All(r => !r.enabled));

            Camera camera = Thing<Camera>("camera", new Vector3(0, 0, -10));
            Helper.SetCamera(camera);
            Thing<Soul>("soul", Vector3.zero);
            var arrow = Host.Make<IngameArrowPointer>(new[] { typeof(Renderer) });
            arrow.Target = new GameObject("target").transform;
            arrow.Target.position = new Vector3(2, 0, 0);
            Engine.Frame(0.02f);
            Assert.False(arrow.GetComponent<Renderer>().enabled);
            arrow.Target.position = new Vector3(100, 0, 0);
            Engine.Frame(0.02f);
            Assert.True(arrow.GetComponent<Renderer>().enabled);
            Assert.InRange(arrow.transform.position.x, 1f, 3.5f);
            Assert.Equal(Vector3.left.x, arrow.transform.up.x, 3);
            IngameArrowPointer other = Object.Instantiate(arrow);
            Assert.NotSame(arrow.GetComponent<Renderer>().sharedMaterial, other.GetComponent<Renderer>().sharedMaterial);
        }
    }
}
