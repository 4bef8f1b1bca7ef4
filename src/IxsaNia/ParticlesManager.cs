/*
 * Runs the game's explosion-style particle effects from pooled emitters. There are six categories
 * (UFO, invader, powerup, base, split bonus, player), and each owns one gravity modifier, an
 * active list, a scratch list and a pool. The Add methods take emitters from a category's pool,
 * set them up at a position with staggered delays and put them on the active list. Update advances
 * every active emitter by the frame's seconds and sends finished ones back to their pool, while
 * Draw renders the active lists. LoadContent must run before any Add call, because Init reads the
 * static texture it assigns.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ResourcePool;

namespace IxsaNia
{
    public class ParticlesManager
    {
        #region Constants
        /// <summary>
        /// UFO settings. On LevelBonusUFO levels the Few count and lifetime replace the normal 200
        /// and 5.0. The three delays of 0.0, 0.3 and 0.6 are given to the three emitters of one
        /// explosion in order.
        /// </summary>
        const int ufoParticleCount = 200;
        const int ufoFewParticleCount = 16;
        const float ufoLifeTime = 5.0f;
        const float ufoFewLifeTime = 1.0f;
        const float ufoParticleDelay1 = 0.0f;
        const float ufoParticleDelay2 = 0.3f;
        const float ufoParticleDelay3 = 0.6f;

        /// <summary>
        /// Invader settings. Velocities go into MinVelocity and MaxVelocity before Init. The Few
        /// count of 1 is used by AddFewInvaderParticles. The delays start at 0.3, so even the first
        /// invader emitter gets a nonzero Delay, unlike UFO, base, split and player.
        /// </summary>
        const int invaderMinVelocity = -800;
        const int invaderMaxVelocity = 800;
        const int invaderParticleCount = 140;
        const int invaderFewParticleCount = 1;
        const float invaderLifeTime = 3.0f;
        const float invaderParticleDelay1 = 0.3f;
        const float invaderParticleDelay2 = 0.6f;
        const float invaderParticleDelay3 = 0.9f;

        /// <summary>
        /// Base settings: one emitter of 10 particles in a -100 to 100 velocity range, the smallest
        /// and slowest burst in this class.
        /// </summary>
        const int baseMinVelocity = -100;
        const int baseMaxVelocity = 100;
        const int baseParticleCount = 10;
        const float baseLifeTime = 5.0f;
        const float baseParticleDelay1 = 0.0f;
        const float baseParticleDelay2 = 0.3f;
        const float baseParticleDelay3 = 0.6f;

        /// <summary>
        /// Powerup settings. AddPowerupParticles uses 8 particles instead of 100 on LevelBonusUFO
        /// levels, while its lifetime stays at powerupLifeTime.
        /// </summary>
        const int powerupMinVelocity = -800;
        const int powerupMaxVelocity = 800;
        const int powerupParticleCount = 100;
        const int powerupFewParticleCount = 8;
        const float powerupLifeTime = 5.0f;
        const float powerupFewLifeTime = 1.0f;
        const float powerupParticleDelay1 = 0.3f;
        const float powerupParticleDelay2 = 0.6f;
        const float powerupParticleDelay3 = 0.9f;

        /// <summary>
        /// Split bonus settings: three emitters of 30 particles each, velocity range -200 to 200.
        /// </summary>
        const int splitMinVelocity = -200;
        const int splitMaxVelocity = 200;
        const int splitParticleCount = 30;
        const float splitLifeTime = 5.0f;
        const float splitParticleDelay1 = 0.0f;
        const float splitParticleDelay2 = 0.3f;
        const float splitParticleDelay3 = 0.6f;

        /// <summary>
        /// Player settings: three emitters of 200 particles each, velocity range -200 to 200.
        /// </summary>
        const int playerMinVelocity = -200;
        const int playerMaxVelocity = 200;
        const int playerParticleCount = 200;
        const float playerLifeTime = 5.0f;
        const float playerParticleDelay1 = 0.0f;
        const float playerParticleDelay2 = 0.3f;
        const float playerParticleDelay3 = 0.6f;
        #endregion

        private Rectangle clientRect;
        private Game1 theGame;
        private GameLevelManager gameLevelManager;

        /// <summary>
        /// Static, so one LoadContent call sets the texture for every instance. The constructor and
        /// each Add method pass it to Emitter.Init.
        /// </summary>
        private static Texture2D texture;
        private static Texture2D texture2;

        /// <summary>
        /// One gravity modifier per category, shared by every emitter of that category rather than
        /// copied per emitter. Base is built with 400 and split with 200, where the other four use
        /// 100. The constructor enables all six.
        /// </summary>
        Basic2DParticleSystem.ModifierGravity ufoModifierGravity =
            new Basic2DParticleSystem.ModifierGravity(100.0f);
        Basic2DParticleSystem.ModifierGravity invaderModifierGravity =
            new Basic2DParticleSystem.ModifierGravity(100.0f);
        Basic2DParticleSystem.ModifierGravity powerupModifierGravity =
            new Basic2DParticleSystem.ModifierGravity(100.0f);
        Basic2DParticleSystem.ModifierGravity baseModifierGravity =
            new Basic2DParticleSystem.ModifierGravity(400.0f);
        Basic2DParticleSystem.ModifierGravity splitModifierGravity =
            new Basic2DParticleSystem.ModifierGravity(200.0f);
        Basic2DParticleSystem.ModifierGravity playerModifierGravity =
            new Basic2DParticleSystem.ModifierGravity(100.0f);

        /// <summary>
        /// Active UFO emitters, updated and drawn each frame. The ToReturn list gathers finished
        /// ones during Update so they can be removed after the loop, and the pool hands out and
        /// takes back emitter instances. The same triple repeats for each category below.
        /// </summary>
        private List<Basic2DParticleSystem.Emitter> ufoEmitters =
            new List<Basic2DParticleSystem.Emitter>(20);
        private List<Basic2DParticleSystem.Emitter> ufoEmittersToReturn =
            new List<Basic2DParticleSystem.Emitter>(20);
        /// <summary>
        /// Pool capacity comes from PoolConstants. Only the UFO methods in this class take from or
        /// return to this pool, and the same holds for each category's pool below.
        /// </summary>
        private Pool<Basic2DParticleSystem.Emitter> ufoEmittersPool =
            new Pool<Basic2DParticleSystem.Emitter>(null, PoolConstants.ufoEmittersPoolCapacity, true);

        private List<Basic2DParticleSystem.Emitter> invaderEmitters =
            new List<Basic2DParticleSystem.Emitter>(20);
        private List<Basic2DParticleSystem.Emitter> invaderEmittersToReturn =
            new List<Basic2DParticleSystem.Emitter>(20);
        private Pool<Basic2DParticleSystem.Emitter> invaderEmittersPool =
            new Pool<Basic2DParticleSystem.Emitter>(null, PoolConstants.invaderEmittersPoolCapacity, true);

        private List<Basic2DParticleSystem.Emitter> powerupEmitters =
            new List<Basic2DParticleSystem.Emitter>(20);
        private List<Basic2DParticleSystem.Emitter> powerupEmittersToReturn =
            new List<Basic2DParticleSystem.Emitter>(20);
        private Pool<Basic2DParticleSystem.Emitter> powerupEmittersPool =
            new Pool<Basic2DParticleSystem.Emitter>(null, PoolConstants.powerupEmittersPoolCapacity, true);

        private List<Basic2DParticleSystem.Emitter> baseEmitters =
            new List<Basic2DParticleSystem.Emitter>(20);
        private List<Basic2DParticleSystem.Emitter> baseEmittersToReturn =
            new List<Basic2DParticleSystem.Emitter>(20);
        private Pool<Basic2DParticleSystem.Emitter> baseEmittersPool =
            new Pool<Basic2DParticleSystem.Emitter>(null, PoolConstants.baseEmittersPoolCapacity, true);

        private List<Basic2DParticleSystem.Emitter> splitEmitters =
            new List<Basic2DParticleSystem.Emitter>(20);
        private List<Basic2DParticleSystem.Emitter> splitEmittersToReturn =
            new List<Basic2DParticleSystem.Emitter>(20);
        private Pool<Basic2DParticleSystem.Emitter> splitEmittersPool =
            new Pool<Basic2DParticleSystem.Emitter>(null, PoolConstants.splitEmittersPoolCapacity, true);

        private List<Basic2DParticleSystem.Emitter> playerEmitters =
            new List<Basic2DParticleSystem.Emitter>(20);
        private List<Basic2DParticleSystem.Emitter> playerEmittersToReturn =
            new List<Basic2DParticleSystem.Emitter>(20);
        private Pool<Basic2DParticleSystem.Emitter> playerEmittersPool =
            new Pool<Basic2DParticleSystem.Emitter>(null, PoolConstants.playerEmittersPoolCapacity, true);

        /// <summary>
        /// Pre-initialises every emitter currently queued in each pool with its category's lifetime
        /// and full particle count at Vector2.Zero, passing true for the allocate argument. It then
        /// enables the six gravity modifiers. The static texture is passed as it stands at this
        /// point; LoadContent is what assigns it.
        /// </summary>
        public ParticlesManager(Rectangle clientRect, Game1 theGame, GameLevelManager gameLevelManager)
        {
            this.clientRect = clientRect;
            this.theGame = theGame;
            this.gameLevelManager = gameLevelManager;

            foreach (var e in ufoEmittersPool.Queue)
            {
                e.Init(texture, Vector2.Zero, ufoLifeTime, ufoParticleCount, true, Color.White);
            }
            foreach (var e in invaderEmittersPool.Queue)
            {
                e.Init(texture, Vector2.Zero, invaderLifeTime, invaderParticleCount, true, Color.White);
            }
            foreach (var e in powerupEmittersPool.Queue)
            {
                e.Init(texture, Vector2.Zero, powerupLifeTime, powerupParticleCount, true, Color.White);
            }
            foreach (var e in baseEmittersPool.Queue)
            {
                e.Init(texture, Vector2.Zero, baseLifeTime, baseParticleCount, true, Color.White);
            }
            foreach (var e in splitEmittersPool.Queue)
            {
                e.Init(texture, Vector2.Zero, splitLifeTime, splitParticleCount, true, Color.White);
            }
            foreach (var e in playerEmittersPool.Queue)
            {
                e.Init(texture, Vector2.Zero, playerLifeTime, playerParticleCount, true, Color.White);
            }

            ufoModifierGravity.Enabled = true;
            invaderModifierGravity.Enabled = true;
            powerupModifierGravity.Enabled = true;
            baseModifierGravity.Enabled = true;
            splitModifierGravity.Enabled = true;
            playerModifierGravity.Enabled = true;
        }
        /// <summary>
        /// Plays the invader explosion sound, then detaches itself from the emitter that raised the
        /// event. The Add methods subscribe again each time an emitter comes out of the pool.
        /// Without this removal, a reused emitter would carry one more handler per reuse and play
        /// the sound repeatedly. Removing via a new delegate works because C# delegates compare
        /// equal by target and method.
        /// </summary>
        public void OnInvaderEmitterStarted(object emitter, EventArgs e) 
        {
            theGame.SoundManager.PlayInvaderExplodeSound();
            (emitter as Basic2DParticleSystem.Emitter).EmitterStartedEvent -= new Basic2DParticleSystem.Emitter.EmitterStartedEventHandler(OnInvaderEmitterStarted);
        }
        /// <summary>
        /// Same self-detaching pattern as OnInvaderEmitterStarted, playing the UFO explosion sound
        /// once per started UFO emitter.
        /// </summary>
        public void OnUfoEmitterStarted(object emitter, EventArgs e) 
        {
            theGame.SoundManager.PlayUfoExplosionSound();
            (emitter as Basic2DParticleSystem.Emitter).EmitterStartedEvent -= new Basic2DParticleSystem.Emitter.EmitterStartedEventHandler(OnUfoEmitterStarted);
        }
        /// <summary>
        /// Same self-detaching pattern, attached to powerup emitters and playing the plasma-ball
        /// explosion sound.
        /// </summary>
        public void OnBonusEmitterStarted(object emitter, EventArgs e) 
        {
            theGame.SoundManager.PlayPlasmaBallExplodeSound();
            (emitter as Basic2DParticleSystem.Emitter).EmitterStartedEvent -= new Basic2DParticleSystem.Emitter.EmitterStartedEventHandler(OnBonusEmitterStarted);
        }


        #region AddParticles
        /// <summary>
        /// Builds one UFO explosion from three pooled emitters coloured white, yellow and lime,
        /// with Delay 0.0, 0.3 and 0.6. On a LevelBonusUFO level, Init gets 16 particles and
        /// lifetime 1.0 instead of 200 and 5.0. LifeTime is then set to ufoLifeTime (5.0) in either
        /// case. Min and MaxVelocity are never set here, so these emitters keep whatever the
        /// Emitter type gives them.
        /// </summary>
        public void AddUFOParticles(Vector2 position)
        {
            // The flag only ever goes from false to true within a call. Once one emitter reports
            // unallocated particles, the later emitters in the same call also pass true to Init.
            bool allocateParticles = false;
            int particleCount = (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusUFO) ? ufoFewParticleCount : ufoParticleCount;
            float lifetime = (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusUFO) ? ufoFewLifeTime : ufoLifeTime;

            Basic2DParticleSystem.Emitter emitter;

            emitter = ufoEmittersPool.New("UFO Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.Init(texture, position, lifetime, particleCount, allocateParticles, Color.White);
            // LifeTime is written after Init and Reset, so the value passed to Init does not
            // decide LifeTime: on a bonus level Init gets 1.0 but LifeTime ends up 5.0.
            emitter.Reset(); emitter.LifeTime = ufoLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = ufoParticleDelay1;
            emitter.Modifiers.Add(ufoModifierGravity);
            // Every UFO emitter subscribes, so one explosion can play the UFO sound up to three
            // times, once per emitter when it raises its start event.
            emitter.EmitterStartedEvent += OnUfoEmitterStarted;
            ufoEmitters.Add(emitter);

            emitter = ufoEmittersPool.New("UFO Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.Init(texture, position, lifetime, particleCount, allocateParticles, Color.Yellow);
            emitter.Reset(); emitter.LifeTime = ufoLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = ufoParticleDelay2;
            emitter.Modifiers.Add(ufoModifierGravity);
            emitter.EmitterStartedEvent += OnUfoEmitterStarted;
            ufoEmitters.Add(emitter);

            emitter = ufoEmittersPool.New("UFO Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.Init(texture, position, lifetime, particleCount, allocateParticles, Color.Lime);
            // Same settings as the first two emitters; here LifeTime is assigned before Reset
            // instead of after.
            emitter.LifeTime = ufoLifeTime;
            emitter.Reset(); 
            emitter.LayerDepth = 0.902f;
            emitter.Delay = ufoParticleDelay3;
            emitter.Modifiers.Add(ufoModifierGravity);
            emitter.EmitterStartedEvent += OnUfoEmitterStarted;
            ufoEmitters.Add(emitter);
        }
        /// <summary>
        /// Three emitters of 140 particles each, velocity range -800 to 800, Delay 0.3, 0.6 and
        /// 0.9. The colours are white, red, then one chosen from the invader's NumID. Each
        /// subscribes OnInvaderEmitterStarted for the explosion sound.
        /// </summary>
        public void AddInvaderParticles(InvaderSprite invader, Vector2 position)
        {
            bool allocateParticles = false;
            Basic2DParticleSystem.Emitter emitter;

            emitter = invaderEmittersPool.New("Invader Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            // Velocity limits are set before Init, matching the order used in every method except
            // AddUFOParticles.
            emitter.MinVelocity = invaderMinVelocity;
            emitter.MaxVelocity = invaderMaxVelocity;
            emitter.Init(texture, position, invaderLifeTime, invaderParticleCount, allocateParticles, Color.White);
            emitter.Reset();
            emitter.LifeTime = invaderLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = invaderParticleDelay1;
            emitter.Modifiers.Add(invaderModifierGravity);
            emitter.EmitterStartedEvent += OnInvaderEmitterStarted;
            invaderEmitters.Add(emitter);

            emitter = invaderEmittersPool.New("Invader Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = invaderMinVelocity;
            emitter.MaxVelocity = invaderMaxVelocity;
            emitter.Init(texture, position, invaderLifeTime, invaderParticleCount, allocateParticles, Color.Red);
            emitter.Reset();
            emitter.LifeTime = invaderLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = invaderParticleDelay2;
            emitter.Modifiers.Add(invaderModifierGravity);
            emitter.EmitterStartedEvent += OnInvaderEmitterStarted;
            invaderEmitters.Add(emitter);

            emitter = invaderEmittersPool.New("Invader Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            // Lime is the default; the switch below overrides it only for NumID 2 and 3.
            Color colour = Color.Lime;
            // NumID 2 gives the blue (0, 148, 255) and 3 gives yellow. Any other value keeps lime.
            switch (invader.NumID)
            {
                case 2:
                    colour = new Color(0, 148, 255);
                    break;
                case 3:
                    colour = Color.Yellow;
                    break;
            }
            emitter.MinVelocity = invaderMinVelocity;
            emitter.MaxVelocity = invaderMaxVelocity;
            emitter.Init(texture, position, invaderLifeTime, invaderParticleCount, allocateParticles, colour);
            emitter.Reset();
            emitter.LifeTime = invaderLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = invaderParticleDelay3;
            emitter.Modifiers.Add(invaderModifierGravity);
            emitter.EmitterStartedEvent += OnInvaderEmitterStarted;
            invaderEmitters.Add(emitter);
        }
        /// <summary>
        /// Same three-emitter sequence, delays and sound handler as AddInvaderParticles, but with 1
        /// particle per emitter. The palette is fixed at white, red and lime, so no invader is
        /// needed.
        /// </summary>
        public void AddFewInvaderParticles(Vector2 position)
        {
            bool allocateParticles = false;
            Basic2DParticleSystem.Emitter emitter;

            emitter = invaderEmittersPool.New("Invader Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = invaderMinVelocity;
            emitter.MaxVelocity = invaderMaxVelocity;
            emitter.Init(texture, position, invaderLifeTime, invaderFewParticleCount, allocateParticles, Color.White);
            emitter.Reset();
            emitter.LifeTime = invaderLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = invaderParticleDelay1;
            emitter.Modifiers.Add(invaderModifierGravity);
            emitter.EmitterStartedEvent += OnInvaderEmitterStarted;
            invaderEmitters.Add(emitter);

            emitter = invaderEmittersPool.New("Invader Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = invaderMinVelocity;
            emitter.MaxVelocity = invaderMaxVelocity;
            emitter.Init(texture, position, invaderLifeTime, invaderFewParticleCount, allocateParticles, Color.Red);
            emitter.Reset();
            emitter.LifeTime = invaderLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = invaderParticleDelay2;
            emitter.Modifiers.Add(invaderModifierGravity);
            emitter.EmitterStartedEvent += OnInvaderEmitterStarted;
            invaderEmitters.Add(emitter);

            emitter = invaderEmittersPool.New("Invader Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = invaderMinVelocity;
            emitter.MaxVelocity = invaderMaxVelocity;
            emitter.Init(texture, position, invaderLifeTime, invaderFewParticleCount, allocateParticles, Color.Lime);
            emitter.Reset();
            emitter.LifeTime = invaderLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = invaderParticleDelay3;
            emitter.Modifiers.Add(invaderModifierGravity);
            emitter.EmitterStartedEvent += OnInvaderEmitterStarted;
            invaderEmitters.Add(emitter);
        }
        /// <summary>
        /// All three emitters use the caller's colour and the plasma-ball sound handler. The
        /// particle count drops from 100 to 8 on LevelBonusUFO levels, while the lifetime passed to
        /// Init stays 5.0, unlike AddUFOParticles.
        /// </summary>
        public void AddPowerupParticles(Vector2 position, Color colour)
        {
            bool allocateParticles = false;
            // Example: on a LevelBonusUFO level, three emitters of 8 particles give 24 particles
            // in total, against 300 on other levels.
            int particleCount = (theGame.GameplayStateManager.CurrentLevelType == GameplayStateManager.EnumLevelType.LevelBonusUFO) ? powerupFewParticleCount : powerupParticleCount;

            Basic2DParticleSystem.Emitter emitter;

            emitter = powerupEmittersPool.New("Powerup Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = powerupMinVelocity;
            emitter.MaxVelocity = powerupMaxVelocity;
            emitter.Init(texture, position, powerupLifeTime, particleCount, allocateParticles, colour);
            emitter.Reset();
            emitter.LifeTime = powerupLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = powerupParticleDelay1;
            emitter.Modifiers.Add(powerupModifierGravity);
            emitter.EmitterStartedEvent += OnBonusEmitterStarted;
            powerupEmitters.Add(emitter);

            emitter = powerupEmittersPool.New("Powerup Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = powerupMinVelocity;
            emitter.MaxVelocity = powerupMaxVelocity;
            emitter.Init(texture, position, powerupLifeTime, particleCount, allocateParticles, colour);
            emitter.Reset();
            emitter.LifeTime = powerupLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = powerupParticleDelay2;
            emitter.Modifiers.Add(powerupModifierGravity);
            emitter.EmitterStartedEvent += OnBonusEmitterStarted;
            powerupEmitters.Add(emitter);

            emitter = powerupEmittersPool.New("Powerup emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = powerupMinVelocity;
            emitter.MaxVelocity = powerupMaxVelocity;
            emitter.Init(texture, position, powerupLifeTime, particleCount, allocateParticles, colour);
            emitter.Reset();
            emitter.LifeTime = powerupLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = powerupParticleDelay3;
            emitter.Modifiers.Add(powerupModifierGravity);
            emitter.EmitterStartedEvent += OnBonusEmitterStarted;
            powerupEmitters.Add(emitter);


        }
        /// <summary>
        /// Adds a single 10-particle white emitter. It subscribes no start handler, so base hits
        /// make no sound here.
        /// </summary>
        public void AddBaseParticles(Vector2 position)
        {
            bool allocateParticles = false;
            Basic2DParticleSystem.Emitter emitter;
            emitter = baseEmittersPool.New("Base emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = baseMinVelocity;
            emitter.MaxVelocity = baseMaxVelocity;
            emitter.Init(texture, position, baseLifeTime, baseParticleCount, allocateParticles, Color.White);
            emitter.Reset();
            emitter.LifeTime = baseLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = baseParticleDelay1;
            // The base gravity modifier was built with 400, four times the UFO value, so these few
            // slow particles get the strongest pull in this class.
            emitter.Modifiers.Add(baseModifierGravity);
            baseEmitters.Add(emitter);
        }
        /// <summary>
        /// Three silent 30-particle emitters, white then two yellow, with Delay 0.0, 0.3 and 0.6.
        /// The split gravity modifier was built with 200.
        /// </summary>
        public void AddSplitBonusParticles(Vector2 position)
        {
            bool allocateParticles = false;
            Basic2DParticleSystem.Emitter emitter;

            emitter = splitEmittersPool.New("Split Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = splitMinVelocity;
            emitter.MaxVelocity = splitMaxVelocity;
            emitter.Init(texture, position, splitLifeTime, splitParticleCount, allocateParticles, Color.White);
            emitter.Reset();
            emitter.LifeTime = splitLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = splitParticleDelay1;
            emitter.Modifiers.Add(splitModifierGravity);
            splitEmitters.Add(emitter);

            emitter = splitEmittersPool.New("Split Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = splitMinVelocity;
            emitter.MaxVelocity = splitMaxVelocity;
            emitter.Init(texture, position, splitLifeTime, splitParticleCount, allocateParticles, Color.Yellow);
            emitter.Reset();
            emitter.LifeTime = splitLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = splitParticleDelay2;
            emitter.Modifiers.Add(splitModifierGravity);
            splitEmitters.Add(emitter);

            emitter = splitEmittersPool.New("Split Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = splitMinVelocity;
            emitter.MaxVelocity = splitMaxVelocity;
            emitter.Init(texture, position, splitLifeTime, splitParticleCount, allocateParticles, Color.Yellow);
            emitter.Reset();
            emitter.LifeTime = splitLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = splitParticleDelay3;
            emitter.Modifiers.Add(splitModifierGravity);
            splitEmitters.Add(emitter);
        }
        /// <summary>
        /// Three 200-particle bursts with no start sound.
        /// </summary>
        public void AddPlayerParticles(Vector2 position)
        {
            // Reuses the same allocate-flag pattern; the three emitters are white, then the fixed
            // colours (64, 100, 124) and (120, 120, 120).
            bool allocateParticles = false;
            Basic2DParticleSystem.Emitter emitter;

            emitter = playerEmittersPool.New("Player Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = playerMinVelocity;
            emitter.MaxVelocity = playerMaxVelocity;
            emitter.Init(texture, position, playerLifeTime, playerParticleCount, allocateParticles, Color.White);
            emitter.Reset();
            emitter.LifeTime = playerLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = playerParticleDelay1;
            emitter.Modifiers.Add(playerModifierGravity);
            playerEmitters.Add(emitter);

            emitter = playerEmittersPool.New("Player Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = playerMinVelocity;
            emitter.MaxVelocity = playerMaxVelocity;
            emitter.Init(texture, position, playerLifeTime, playerParticleCount, allocateParticles, new Color(64, 100, 124));
            emitter.Reset();
            emitter.LifeTime = playerLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = playerParticleDelay2;
            emitter.Modifiers.Add(playerModifierGravity);
            playerEmitters.Add(emitter);

            emitter = playerEmittersPool.New("player Emitter");
            if (!emitter.ParticlesAllocated) allocateParticles = true;
            emitter.MinVelocity = playerMinVelocity;
            emitter.MaxVelocity = playerMaxVelocity;
            emitter.Init(texture, position, playerLifeTime, playerParticleCount, allocateParticles, new Color(120, 120, 120));
            emitter.Reset();
            emitter.LifeTime = playerLifeTime;
            emitter.LayerDepth = 0.902f;
            emitter.Delay = playerParticleDelay3;
            emitter.Modifiers.Add(playerModifierGravity);
            playerEmitters.Add(emitter);
        }
        #endregion

        /// <summary>
        /// Loads the shared particle texture through the game's content manager, by an asset name
        /// relative to the content root. The result goes into the static field, so it replaces the
        /// texture for all instances.
        /// </summary>
        public void LoadContent()
        {
            texture = theGame.Content.Load<Texture2D>("images\\particlewhite");
        }

        /// <summary>
        /// Draws each category's active emitters in a fixed order, UFO first and player last. Every
        /// emitter gets layer depth 0.902 in the Add methods.
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (var emitter in ufoEmitters) emitter.Draw(spriteBatch);
            foreach (var emitter in invaderEmitters) emitter.Draw(spriteBatch);
            foreach (var emitter in powerupEmitters) emitter.Draw(spriteBatch);
            foreach (var emitter in baseEmitters) emitter.Draw(spriteBatch);
            foreach (var emitter in splitEmitters) emitter.Draw(spriteBatch);
            foreach (var emitter in playerEmitters) emitter.Draw(spriteBatch);
        }

        /// <summary>
        /// Advances every active emitter and collects those reporting Finished, then removes and
        /// returns them in a second pass. Removing from a List inside its own foreach throws
        /// InvalidOperationException, which is why the ToReturn lists exist.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Elapsed frame time in seconds; at 60 frames per second this is about 0.0167.
            float dt = (float) gameTime.ElapsedGameTime.TotalSeconds;

            // The scratch lists are cleared first, so emitters returned last frame are not removed
            // or returned a second time.
            ufoEmittersToReturn.Clear();
            invaderEmittersToReturn.Clear();
            powerupEmittersToReturn.Clear();
            baseEmittersToReturn.Clear();
            splitEmittersToReturn.Clear();
            playerEmittersToReturn.Clear();

            foreach (var emitter in ufoEmitters) 
            { 
                emitter.Update(dt);
                // Finished is read right after this frame's Update, so an emitter that finishes
                // now is returned this same frame and is no longer drawn.
                if (emitter.Finished) ufoEmittersToReturn.Add(emitter);
            }
            foreach (var emitter in invaderEmitters) 
            { 
                emitter.Update(dt);
                if (emitter.Finished) invaderEmittersToReturn.Add(emitter);
            }
            foreach (var emitter in powerupEmitters) 
            { 
                emitter.Update(dt);
                if (emitter.Finished) powerupEmittersToReturn.Add(emitter);
            }
            foreach (var emitter in baseEmitters) 
            { 
                emitter.Update(dt);
                if (emitter.Finished) baseEmittersToReturn.Add(emitter);
            }
            foreach (var emitter in splitEmitters) 
            { 
                emitter.Update(dt);
                if (emitter.Finished) splitEmittersToReturn.Add(emitter);
            }
            foreach (var emitter in playerEmitters) 
            { 
                emitter.Update(dt);
                if (emitter.Finished) playerEmittersToReturn.Add(emitter);
            }

            foreach (var emitter in ufoEmittersToReturn)
            {
                ufoEmitters.Remove(emitter);
                // Removal from the active list and return to the pool happen together, so a
                // returned emitter is not updated or drawn while the pool can hand it out again.
                ufoEmittersPool.Return(emitter);
            }
            foreach (var emitter in invaderEmittersToReturn)
            {
                invaderEmitters.Remove(emitter);
                invaderEmittersPool.Return(emitter);
            }
            foreach (var emitter in powerupEmittersToReturn)
            {
                powerupEmitters.Remove(emitter);
                powerupEmittersPool.Return(emitter);
            }
            foreach (var emitter in baseEmittersToReturn)
            {
                baseEmitters.Remove(emitter);
                baseEmittersPool.Return(emitter);
            }
            foreach (var emitter in splitEmittersToReturn)
            {
                splitEmitters.Remove(emitter);
                splitEmittersPool.Return(emitter);
            }
            foreach (var emitter in playerEmittersToReturn)
            {
                playerEmitters.Remove(emitter);
                playerEmittersPool.Return(emitter);
            }
        }
    }
}
