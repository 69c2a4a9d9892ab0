/*
 * Runs the animated intro screen of the trivia game. Initialize loads the fonts, textures and
 * looping song once and sets the starting layout; Update then advances every animation, and Draw
 * paints the whole scene from the same fields. Most motion moves by a fixed step per Update or
 * Draw call, while fades, timers, gauges and circuit lights scale with elapsed seconds. A logo
 * overlay holds for 1.5 seconds and then fades out. A or Start on any connected gamepad fades a
 * blue overlay in and then switches the game to the Splash state, while B quits. Reset rewinds the
 * music, fades, belts, wheels and skip flags so the screen can be shown again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TriviaGame.states;

namespace TriviaGame.states
{
    /// <summary>
    /// Keeps all scene state in fields, with parallel four-slot arrays for the falling goods and
    /// the clouds, so the same index links a texture, a position, a move flag and an alpha across
    /// several arrays.
    /// </summary>
    public class IntroState : GameStateComponent
    {
        #region Atributos
        Texture2D blueSkyTx,
            aTx,
            bTx,
            bkBlackTx,
            bkBlueTx,
            DAlogoTx,
            bkWhiteTx;
        /// <summary>
        /// Full-screen rectangle, shared by the sky and by both fade overlays drawn last.
        /// </summary>
        Rectangle backgroundRct;
        SpriteFont font, lcdFt;
        Song forest;

        /// <summary>
        /// The a and b arrays are paired by index: a[i] falls and slides, and once it reaches X 450
        /// its twin b[i] carries on to the right edge.
        /// </summary>
        Texture2D[] a = new Texture2D[4];//textura part. azules
        Texture2D[] b = new Texture2D[4];//textura part. rojas
        Vector2[] aPosition = new Vector2[4];//posiciones part. azul
        Vector2[] bPosition = new Vector2[4];//posiciones part. rojas
        Vector2[] aInitPosition = new Vector2[4];//posiciones inic. part. azul
        Vector2[] bInitPosition = new Vector2[4];//posiciones inic. part. rojas
        bool[] aMove = new bool[4];//true si las part. azules se estan moviendo
        bool[] bMove = new bool[4];//true si las part. rojas se estan moviendo
        float[] alpha = new float[4];//alpha de las part. azules
        
        Texture2D cloudTx;

        string[] creditsSt = new string[2];
        Vector2[] creditsPos = new Vector2[2];//posiciones de creditos

        /// <summary>
        /// Each cloud set has one cloud in flight at a time; finishing a trip hands the move flag
        /// to the next index.
        /// </summary>
        Vector2[] aCloudPosition = new Vector2[4];//posiciones part. azul
        Vector2[] bCloudPosition = new Vector2[4];//posiciones part. rojas
        Vector2[] aCloudInitialPosition = new Vector2[4];//posiciones inic. part. azul
        Vector2[] bCloudInitialPosition = new Vector2[4];//posiciones inic. part. rojas
        float[] aCloudAlpha = new float[4];//alpha de las part. azules
        float[] bCloudAlpha = new float[4];//alpha de las part. rojas
        bool[] aCloudMove = new bool[4];//true si las part. azules se estan moviendo
        bool[] bCloudMove = new bool[4];//true si las part. rojas se estan moviendo
        /// <summary>
        /// The current scale grows toward the random cap below it; the cap is redrawn before each
        /// trip.
        /// </summary>
        float[] aCloudScale = new float[4];
        float[] bCloudScale = new float[4];
        float[] aCloudRandomScale = new float[4];
        float[] bCloudRandomScale = new float[4];
        
        Random random = new Random();

        Texture2D coverTx;
        /// <summary>
        /// Horizontal drift for clouds, shared by both cloud sets; each step moves them by wind /
        /// 10 pixels.
        /// </summary>
        float wind;

        /// <summary>
        /// Source rectangles for the 10 vertical 61x61 frames of the wheel sprite sheets.
        /// </summary>
        Rectangle[] wheelsRect;
        int blueWheelIndex = 0, redWheelIndex = 0;
        Texture2D blueWheelsTx, redWheelsTx,
            frameTopRedTx,
            frameBottomRedTx,
            frameTopBlueTx,
            frameBottomBlueTx;
        /// <summary>
        /// Seconds since the last wheel frame change; frames advance once this passes 0.05 s.
        /// </summary>
        float rotateTimer = 0;
        float rotateTime = 0.05f;

        Texture2D gaugeBigTx,
            gaugeSmallBlueTx,
            gaugeSmallRedTx;
        /// <summary>
        /// Angles in radians passed straight to SpriteBatch.Draw; each swings between its own lower
        /// and upper bound.
        /// </summary>
        float gaugeBigRotation,
            gaugeSmallBlueRotation,
            gaugeSmallRedRotation1,
            gaugeSmallRedRotation2;
        /// <summary>
        /// True while the matching gauge angle is increasing, false while it is decreasing.
        /// </summary>
        bool gaugeBigUp,
            gaugeSmallBlueUp,
            gaugeSmallRedUp1,
            gaugeSmallRedUp2;

        Texture2D  logoTx,
                    bodyTx,
                    beltTopTx,
                    beltBottomTx,
                    ledBlueTx;
        Vector2 logoPos,
                bodyPos,
                beltTopPos,
                beltBottomPos,
                beltTopInitPos,
                beltBottomInitPos,
                beltSpeed,
                ledBluePos;

        float ledY; //controla el alto del led
        
        Texture2D circRedTx, circYellowTx, circGreenTx;
        /// <summary>
        /// Each Time is a threshold of 0, 1 or 2, and its Timer rises at twice real time, so each
        /// light holds for 0, 0.5 or 1 second.
        /// </summary>
        float redAlphaTime, yellowAlphaTime, greenAlphaTime,
            redAlphaTimer, yellowAlphaTimer, greenAlphaTimer;
        /// <summary>
        /// Always 0 or 1, used as a colour multiplier, so each circuit layer is either hidden or
        /// fully shown.
        /// </summary>
        int redAlpha, yellowAlpha, greenAlpha;

        /// <summary>
        /// Seconds the logo overlay stays fully opaque before it starts to fade.
        /// </summary>
        float waitIntroTime = 1.5f, waitIntroTimer = 0;
        bool waitPassedBool = false,
             exitBool = false;
        /// <summary>
        /// exitAlpha fades the blue overlay in after a skip; introAlpha fades the logo overlay out.
        /// </summary>
        float exitAlpha = 0,
            introAlpha = 1;
        /// <summary>
        /// skipWasEntered is true from the skip press until the blue overlay is fully opaque, and
        /// gamepad input is not polled during that time.
        /// </summary>
        bool skipWasEntered = false,
            startedBgSong = false;
        #endregion
        #region Constructor
        public IntroState(TrivGame game, SpriteBatch spriteBatch)
            : base(game, spriteBatch)
        {
            // All content loading and layout run here, so the component is usable as soon as it is
            // constructed.
            Initialize();
        }
        #endregion
        #region Metodos
        public override void Initialize()
        {
            font = Game.Content.Load<SpriteFont>("fonts/SubtitleSmall");
            lcdFt = Game.Content.Load<SpriteFont>("fonts/lcd");

            // The song starts playing as soon as it is loaded and loops until Update stops it on
            // exit or Reset restarts it.
            forest = Game.Content.Load<Song>("textures/intro/forest");
            MediaPlayer.Play(forest);
            MediaPlayer.IsRepeating = true;

            aTx = Game.Content.Load<Texture2D>("textures/buttons/buttonOn_A");
            bTx = Game.Content.Load<Texture2D>("textures/buttons/buttonOn_B");

            blueSkyTx = Game.Content.Load<Texture2D>("textures/intro/bg");
            bkBlackTx = Game.Content.Load<Texture2D>("textures/intro/bk_black");
            bkBlueTx = Game.Content.Load<Texture2D>("textures/background");
            bkWhiteTx = Game.Content.Load<Texture2D>("textures/intro/bk_white");
            DAlogoTx = Game.Content.Load<Texture2D>("textures/intro/DA-Logo-02");
            
            logoTx = Game.Content.Load<Texture2D>("textures/intro/logo");
            bodyTx = Game.Content.Load<Texture2D>("textures/intro/body");
            beltTopTx = Game.Content.Load<Texture2D>("textures/intro/belt-top");
            beltBottomTx = Game.Content.Load<Texture2D>("textures/intro/belt-bottom");
            ledBlueTx = Game.Content.Load<Texture2D>("textures/intro/ledblue");

            frameTopRedTx = Game.Content.Load<Texture2D>("textures/intro/frame_wheel_red1");
            frameBottomRedTx = Game.Content.Load<Texture2D>("textures/intro/frame_wheel_red2");
            frameTopBlueTx = Game.Content.Load<Texture2D>("textures/intro/frame_wheel_blue1");
            frameBottomBlueTx = Game.Content.Load<Texture2D>("textures/intro/frame_wheel_blue2");

            gaugeBigTx = Game.Content.Load<Texture2D>("textures/intro/gauge-big");
            gaugeSmallBlueTx = Game.Content.Load<Texture2D>("textures/intro/gauge-small-blue");
            gaugeSmallRedTx = Game.Content.Load<Texture2D>("textures/intro/gauge-small-red");

            cloudTx = Game.Content.Load<Texture2D>("textures/intro/cloud");
            coverTx = Game.Content.Load<Texture2D>("textures/intro/gear-cover");

            circRedTx = Game.Content.Load<Texture2D>("textures/intro/circuits_red");
            circYellowTx = Game.Content.Load<Texture2D>("textures/intro/circuits_yellow");
            circGreenTx = Game.Content.Load<Texture2D>("textures/intro/circuits_green");

            // Random.Next(3) gives 0, 1 or 2, the first hold times for the three circuit lights.
            yellowAlphaTime = random.Next(3);
            greenAlphaTime = random.Next(3);
            redAlphaTime = random.Next(3);

            a[0] = Game.Content.Load<Texture2D>("textures/intro/1a");
            a[1] = Game.Content.Load<Texture2D>("textures/intro/2a");
            a[2] = Game.Content.Load<Texture2D>("textures/intro/3a");
            a[3] = Game.Content.Load<Texture2D>("textures/intro/4a");

            b[0] = Game.Content.Load<Texture2D>("textures/intro/1b");
            b[1] = Game.Content.Load<Texture2D>("textures/intro/2b");
            b[2] = Game.Content.Load<Texture2D>("textures/intro/3b");
            b[3] = Game.Content.Load<Texture2D>("textures/intro/4b");

            // Each good starts just above the top edge, horizontally offset by half its own width,
            // so it falls into view.
            for (int i = 0; i < 4; i++)
            {
                aInitPosition[i] = aPosition[i] = new Vector2(a[i].Width / 2,
                    -a[i].Height);
                
                bInitPosition[i] = bPosition[i] = new Vector2(450, 475);

                aCloudPosition[i] = aCloudInitialPosition[i] = 
                    new Vector2(320, 300);
                bCloudPosition[i] = bCloudInitialPosition[i] = 
                    new Vector2(690, 240);

                // Random.Next(5) / 10 is 0.0 to 0.4, so each scale cap is one of 0.5, 0.6, 0.7,
                // 0.8 or 0.9.
                bCloudRandomScale[i] = 0.5f + random.Next(5) / 10.0f;
                aCloudRandomScale[i] = 0.5f + random.Next(5) / 10.0f;
            }
            
            // Only slot 0 is set moving; every later slot is started by the one before it in
            // MoveGoods and MoveClouds.
            aMove[0] = true;
            aCloudMove[0] = true;
            bCloudMove[0] = true;

            // 5 - Random.Next(10) gives -4 to 5, so a cloud drifts between 0.4 px per step to the
            // right and 0.5 px per step to the left.
            wind = 5 - random.Next(10);

            blueWheelsTx = Game.Content.Load<Texture2D>("textures/intro/wheels-1");
            redWheelsTx = Game.Content.Load<Texture2D>("textures/intro/wheels-2");
            
            wheelsRect = new Rectangle[10];
            for (int i = 0; i < wheelsRect.Length; i++)
            {
                // Frame i sits i * 61 pixels down the sheet, for example frame 3 starts at Y 183.
                wheelsRect[i] = new Rectangle(0, i * 61, 61, 61);
            }

            ledY = ledBlueTx.Height;

            // The top belt starts one tile off the left edge and moves right; the bottom belt
            // starts at the right edge and moves left.
            beltTopInitPos = new Vector2(-beltTopTx.Width, 550);
            beltBottomInitPos = new Vector2(Game.Resolution.X, 600);
            beltTopPos = beltTopInitPos;
            beltBottomPos = beltBottomInitPos;
            // Shared pixel step per Update for the belts, the goods sliding along them and the
            // credits, so all three move at the same speed.
            beltSpeed = new Vector2(0.6299f, 0);

            ledBluePos = new Vector2(565, 465);

            backgroundRct = new Rectangle(0, 0, Game.Resolution.X, Game.Resolution.Y);

            logoPos = new Vector2(120, 30);
            // Centres the body and then shifts it 50 px right. For example, on a 1280-wide screen
            // with a 600-wide body, X = 340 + 50 = 390.
            bodyPos = new Vector2((Game.Resolution.X - bodyTx.Width) / 2 + 50, 250);

            creditsSt[0] = "Graphics: Stock Exchange (Stock.XCHNG) www.sxc.hu";
            creditsSt[1] = "Additional Sounds: Freesound www.freesound.org";
            // The second credit starts one full width of the first plus 50 px further right, so
            // the two follow each other along the strip.
            creditsPos[0] = new Vector2(Game.Resolution.X, Game.Resolution.Y - 150);
            creditsPos[1] = new Vector2(Game.Resolution.X + lcdFt.MeasureString(creditsSt[0]).
                X + 50, Game.Resolution.Y - 150);

            base.Initialize();
        }

        /// <summary>
        /// Moves each gauge angle by a fixed rate times elapsed seconds and flips its direction at
        /// the bounds. The flags start false, so each gauge first moves down, crosses its lower
        /// bound and then turns upward.
        /// </summary>
        void RotateGauges(GameTime gameTime)
        {
            if (gaugeBigUp)
            {
                gaugeBigRotation += 3.4f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                gaugeBigRotation -= 3.4f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            // The big gauge swings between 0 and 20 radians at 3.4 rad/s, so one full sweep takes
            // about 5.9 seconds.
            if (gaugeBigRotation > 20)
            {
                gaugeBigUp = false;
            }
            else if (gaugeBigRotation < 0)
            {
                gaugeBigUp = true;
            }
            //para los gauges 2 y 3
            if (gaugeSmallBlueUp)
            {
                gaugeSmallBlueRotation += 3.2f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                gaugeSmallBlueRotation -= 3.2f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            // Bounds 5 to 15 radians at 3.2 rad/s.
            if (gaugeSmallBlueRotation > 15)
            {
                gaugeSmallBlueUp = false;
            }
            else if (gaugeSmallBlueRotation < 5)
            {
                gaugeSmallBlueUp = true;
            }
            //otro gauge
            if (gaugeSmallRedUp1)
            {
                gaugeSmallRedRotation1 += 3.3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                gaugeSmallRedRotation1 -= 3.3f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            // Bounds 5 to 15 radians at 3.3 rad/s.
            if (gaugeSmallRedRotation1 > 15)
            {
                gaugeSmallRedUp1 = false;
            }
            else if (gaugeSmallRedRotation1 < 5)
            {
                gaugeSmallRedUp1 = true;
            }
            //y otro gauge
            if (gaugeSmallRedUp2)
            {
                // This gauge rises at 3.5 rad/s but falls at 3.1 rad/s, so its upward sweep is
                // shorter than its downward sweep.
                gaugeSmallRedRotation2 += 3.5f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                gaugeSmallRedRotation2 -= 3.1f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            // Bounds 3 to 25 radians.
            if (gaugeSmallRedRotation2 > 25)
            {
                gaugeSmallRedUp2 = false;
            }
            else if (gaugeSmallRedRotation2 < 3)
            {
                gaugeSmallRedUp2 = true;
            }
        }

        /// <summary>
        /// Advances the goods by fixed pixel steps per call: each a[i] falls 2 px per step to Y
        /// 475, then slides right at belt speed to X 450, where b[i] takes over.
        /// </summary>
        void MoveGoods()
        {
            //mover las part. azules que necesiten moverse
            for (int i = 0; i < 4; i++)//azules
            {
                if (aMove[i])
                {
                    // The fade runs across a 100 px band. At 2 px and +0.02 per step, the good
                    // reaches full opacity after 50 steps, about when it leaves the band.
                    if (aPosition[i].Y > 150 && aPosition[i].Y < 250)
                    {
                        alpha[i] += 0.02f;
                        alpha[i] = MathHelper.Clamp(alpha[i], 0, 1);
                    }
                
                    if (aPosition[i].Y < 475)
                    {
                        aPosition[i].Y += 2f;
                    }
                    else if (aPosition[i].X < 450)
                    {
                        // Matches beltSpeed so the good appears to ride the top belt.
                        aPosition[i].X += 0.6299f;
                        // As soon as a good is on the belt the next slot starts falling, wrapping
                        // from 3 back to 0, so goods fall one after another.
                        if (i == 3)
                        {
                            aMove[0] = true;
                        }
                        else
                        {
                            aMove[i + 1] = true;
                        }
                    }
                    else
                    {
                        // Hides and rewinds the a good, then starts its b twin, which moves on the
                        // same pass because the bMove check follows.
                        alpha[i] = 0;
                        aMove[i] = false;
                        aPosition[i] = aInitPosition[i];

                        bMove[i] = true;
                    }
                }
                if (bMove[i])
                {
                    // The b good leaves at the right edge and waits at (450, 475). Draw still
                    // paints it there while idle.
                    if (bPosition[i].X < Game.Resolution.X)
                    {
                        bPosition[i].X += 0.6299f;
                    }
                    else
                    {
                        bPosition[i] = bInitPosition[i];
                        bMove[i] = false;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the one active cloud in each set up 0.5 px per call with a sideways wind drift,
        /// fading and growing it near the bottom and fading it out near the top.
        /// </summary>
        void MoveClouds(GameTime gameTime)
        {
            //mover las nubes que necesiten moverse
            for (int i = 0; i < 4; i++)
            {
                if (aCloudMove[i])
                {
                    // A cloud keeps rising until it is entirely above the screen.
                    if (aCloudPosition[i].Y > -cloudTx.Height)
                    {
                        aCloudPosition[i] -= new 
                            Vector2(wind / 10, 0.5f);
                    }
                    else
                    {
                        // Clears the finished cloud and passes the move flag to the next slot with
                        // a fresh scale cap, wrapping from 3 to 0. A new slot with a higher index
                        // moves in this same pass, while slot 0 starts on the next call.
                        aCloudScale[i] = 0;
                        aCloudMove[i] = false;
                        aCloudAlpha[i] = 0;
                        aCloudPosition[i] = aCloudInitialPosition[i];
                        
                        if (i == 3)
                        {
                            aCloudMove[0] = true;
                            aCloudRandomScale[0] =
                                0.5f + random.Next(5) / 10.0f;
                        }
                        else
                        {
                            aCloudMove[i + 1] = true;
                            aCloudRandomScale[i + 1] =
                                0.5f + random.Next(5) / 10.0f;
                        }
                        // A new wind value also changes the drift of the cloud still flying in the
                        // other set.
                        wind = 5 - random.Next(10);
                    }
                    //alpha
                    if (aCloudPosition[i].Y > 50)
                    {
                        // Below Y 50 alpha gains 0.02 per step, reaching 1 after 50 steps. Scale
                        // gains 0.01 per step, so a cap of 0.9 is reached after 90 steps.
                        aCloudAlpha[i] += 0.02f;
                        aCloudAlpha[i] = MathHelper.Clamp(aCloudAlpha[i], 0, 1);
                        
                        aCloudScale[i] += 0.01f;
                        aCloudScale[i] =
                            MathHelper.Clamp(aCloudScale[i], 0, aCloudRandomScale[i]);
                    }
                    else
                    {
                        // Above Y 50 the cloud loses 0.01 alpha per step, so it fades out over 100
                        // steps, which is 50 px of rise.
                        aCloudAlpha[i] -= 0.01f;
                        aCloudAlpha[i] = MathHelper.Clamp(aCloudAlpha[i], 0, 1);
                    }
                }
                if (bCloudMove[i])
                {
                    // Same rules as the a set, with its own start point, scale caps and move
                    // flags, but sharing wind.
                    if (bCloudPosition[i].Y > -cloudTx.Height)
                    {
                        bCloudPosition[i] -=
                            new Vector2(wind / 10, 0.5f);
                    }
                    else
                    {
                        bCloudScale[i] = 0;
                        bCloudMove[i] = false;
                        bCloudAlpha[i] = 0;
                        bCloudPosition[i] = bCloudInitialPosition[i];

                        if (i == 3)
                        {
                            bCloudMove[0] = true;
                            bCloudRandomScale[0] =
                                0.5f + random.Next(5) / 10.0f;
                        }
                        else
                        {
                            bCloudMove[i + 1] = true;
                            bCloudRandomScale[i + 1] =
                                0.5f + random.Next(5) / 10.0f;
                        }
                        wind = 5 - random.Next(10);
                    }
                    //alpha
                    if (bCloudPosition[i].Y > 50)
                    {
                        bCloudAlpha[i] += 0.02f;
                        bCloudAlpha[i] = MathHelper.Clamp(bCloudAlpha[i], 0, 1);
                        
                        bCloudScale[i] += 0.01f;
                        bCloudScale[i] =
                            MathHelper.Clamp(bCloudScale[i], 0, bCloudRandomScale[i]);
                    }
                    else
                    {
                        bCloudAlpha[i] -= 0.01f;
                        bCloudAlpha[i] = MathHelper.Clamp(bCloudAlpha[i], 0, 1);
                    }
                }
            }
        }

        /// <summary>
        /// Every time a light's timer passes its hold time, that light is set on or off at random
        /// and gets a new random hold time. A hold time of 0 makes the light re-roll on the next
        /// frame.
        /// </summary>
        void LightCircuits(GameTime gameTime)
        {
            greenAlphaTimer += 2 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            redAlphaTimer += 2 * (float)gameTime.ElapsedGameTime.TotalSeconds;
            yellowAlphaTimer += 2 * (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (greenAlphaTimer > greenAlphaTime)
            {
                greenAlpha = random.Next(2);
                greenAlphaTime = random.Next(3);
                greenAlphaTimer = 0;
            }
            
            if (redAlphaTimer > redAlphaTime)
            {
                redAlpha = random.Next(2);
                redAlphaTime = random.Next(3);
                redAlphaTimer = 0;
            }
            
            if (yellowAlphaTimer > yellowAlphaTime)
            {
                yellowAlpha = random.Next(2);
                yellowAlphaTime = random.Next(3);
                yellowAlphaTimer = 0;
            }

            // If all three lights came out dark, they are drawn once more. There is still a 1-in-8
            // chance they all stay dark until the next roll.
            if (yellowAlpha == 0 &&
                greenAlpha == 0 &&
                redAlpha == 0)
            {
                greenAlpha = random.Next(2);
                redAlpha = random.Next(2);
                yellowAlpha = random.Next(2);
            }
        }

        /// <summary>
        /// Runs every animation first, then the exit switch, the skip fade, the intro fade and
        /// finally gamepad polling. A skip pressed during this call therefore starts fading on the
        /// next one.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            MoveGoods();
            MoveClouds(gameTime);
            RotateGauges(gameTime);
            LightCircuits(gameTime);

            // Belts move a fixed step per call and jump back to their start once fully past the
            // far edge. Draw tiles them 30 times in both directions, so the jump is not visible.
            beltTopPos += beltSpeed;
            beltBottomPos -= beltSpeed;
            if (beltTopPos.X > Game.Resolution.X)
            {
                beltTopPos = beltTopInitPos;
            }
            if (beltBottomPos.X < -beltBottomTx.Width)
            {
                beltBottomPos = beltBottomInitPos;
            }
            // Credits scroll left at belt speed. Once a credit is fully off the left edge, it
            // waits there until the other credit's right end is more than 50 px inside the right
            // edge, so the two never overlap.
            for (int i = 0; i < 2; i++)
            {
                creditsPos[i] -= beltSpeed;
                if (creditsPos[i].X < -lcdFt.MeasureString(creditsSt[i]).X)
                {
                    if (i == 0 && creditsPos[1].X +
                        lcdFt.MeasureString(creditsSt[1]).X < Game.Resolution.X - 50)
                    {
                        creditsPos[i].X = Game.Resolution.X;
                    }
                    else if (i == 1 && creditsPos[0].X +
                        lcdFt.MeasureString(creditsSt[0]).X < Game.Resolution.X - 50)
                    {
                        creditsPos[i].X = Game.Resolution.X;
                    }
                }
            }
            if (!startedBgSong)
            {
                startedBgSong = true;
            }
            rotateTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Both wheel sheets advance one frame every 0.05 s, so the 10-frame cycle repeats
            // every 0.5 s.
            if (rotateTimer > rotateTime)
            {
                blueWheelIndex++;
                if (blueWheelIndex >= wheelsRect.Length)
                {
                    blueWheelIndex = 0;
                }
                redWheelIndex++;
                if (redWheelIndex >= wheelsRect.Length)
                {
                    redWheelIndex = 0;
                }
                rotateTimer = 0;
            }

            // Set one Update after the blue overlay becomes fully opaque. From then on every
            // Update changes the game state to Splash and stops the music.
            if (exitBool)
            {
                Game.GameState = TrivGame.GameStateEnum.Splash;
                MediaPlayer.Stop();
            }
            if (skipWasEntered)//omitimos la introduccion
            {
                // At 0.4 per second the blue overlay takes 2.5 s to cover the screen.
                if (exitAlpha < 1)
                {
                    exitAlpha += 0.4f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    exitAlpha = MathHelper.Clamp(exitAlpha, 0, 1);
                }
                else
                {
                    exitBool = true;
                    skipWasEntered = false;
                }
            }
            // The logo overlay stays opaque for waitIntroTime seconds and then fades at 0.4 per
            // second, taking 2.5 s.
            if (!waitPassedBool)
            {
                waitIntroTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (waitIntroTimer > waitIntroTime)
                {
                    waitIntroTimer = 0;
                    waitPassedBool = true;
                }
            }
            else//continuamos la introduccion
            {
                if (introAlpha > 0)
                {
                    introAlpha -= 0.4f * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    introAlpha = MathHelper.Clamp(introAlpha, 0, 1);
                }
            }
            //buscamos algun control conectado
            if (!skipWasEntered)
            {
                // Polls every player slot. A or Start on any connected pad starts the skip fade
                // and plays a sound; B quits the game only when A or Start is not also held on
                // that pad.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                {
                    GamePadState gamePadState = GamePad.GetState(i);
                    if (gamePadState.IsConnected)
                    {
                        if (gamePadState.IsButtonDown(Buttons.A) ||
                            gamePadState.IsButtonDown(Buttons.Start))
                        {
                            skipWasEntered = true;
                            Game.PlaySound("button-press");
                        }
                        else if (gamePadState.Buttons.B == ButtonState.Pressed)
                            Game.Exit();
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw order sets the layering: sky, goods, logo, wheels, belts, credits, wheel frames,
        /// control body, buttons, circuit lights, clouds, gauges and LED. The blue exit overlay and
        /// the logo overlay are drawn last so they cover everything.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch.Draw(blueSkyTx, backgroundRct, Color.White);
            for (int i = 0; i < 4; i++)
            {
                // A falling good stays hidden until it passes Y 150, where its fade-in begins.
                if (aPosition[i].Y > 150)
                {
                    SpriteBatch.Draw(a[i], aPosition[i], Color.White * alpha[i]);
                }
                SpriteBatch.Draw(b[i], bPosition[i], Color.White);
            }

            SpriteBatch.Draw(logoTx, logoPos, Color.White);

            // Copies, so the tiling below can step them without changing the scrolled belt
            // positions.
            Vector2 belt1Pos1 = beltTopPos,
                belt2Pos1 = beltBottomPos,
                belt1Pos2 = beltTopPos,
                belt2Pos2 = beltBottomPos;

            for (int i = 0; i < 3; i++)
            {
                // Three wheels per colour, 100 px apart, each drawn with the frame chosen in
                // Update.
                SpriteBatch.Draw(blueWheelsTx, new Rectangle(i * 100 + 125, 550, 61, 61),
                    wheelsRect[blueWheelIndex], Color.White);
                SpriteBatch.Draw(redWheelsTx, new Rectangle(i * 100 + 640, 550, 61, 61),
                    wheelsRect[redWheelIndex], Color.White);
            }

            SpriteBatch.Draw(bkBlackTx,
                new Rectangle(0, Game.Resolution.Y - 155, Game.Resolution.X, 30),
                Color.Black);
            
            // Each pass draws one tile on each side of the scrolled position: the first pair steps
            // along each belt's direction of travel and the second pair steps against it, so both
            // belts cover the width whatever their offset.
            for (int i = 0; i < 30; i++)//repetimos las cintas
            {
                SpriteBatch.Draw(beltTopTx, belt1Pos1, Color.White);
                SpriteBatch.Draw(beltBottomTx, belt2Pos1, Color.White);
                belt1Pos1.X += beltTopTx.Width;
                belt2Pos1.X -= beltBottomTx.Width;

                SpriteBatch.Draw(beltTopTx, belt1Pos2, Color.White);
                SpriteBatch.Draw(beltBottomTx, belt2Pos2, Color.White);
                belt1Pos2.X -= beltTopTx.Width;
                belt2Pos2.X += beltBottomTx.Width;
            }

            for (int i = 0; i < 2; i++)
            {
                SpriteBatch.DrawString(lcdFt, creditsSt[i],
                    creditsPos[i],
                    Color.Yellow);
            }

            for (int i = 0; i < 3; i++)
            {
                //marcos de engranes
                SpriteBatch.Draw(frameBottomRedTx, new Vector2(i * 100 + 125 + 7,
                    545), Color.White);
                SpriteBatch.Draw(frameTopRedTx, new Vector2(i * 100 + 125 + 7,
                    600), Color.White);
                SpriteBatch.Draw(frameBottomBlueTx, new Vector2(i * 100 + 640 + 7,
                    545), Color.White);
                SpriteBatch.Draw(frameTopBlueTx, new Vector2(i * 100 + 640 + 7,
                    600), Color.White);
            }
            //cuerpo de control
            SpriteBatch.Draw(bodyTx, bodyPos, Color.White);

            // Button icons are drawn at half their texture size next to their labels.
            SpriteBatch.Draw(aTx, new Rectangle(Game.Resolution.X - 355,
                Game.Resolution.Y - 105, aTx.Width / 2, aTx.Height / 2), Color.White);
            
            SpriteBatch.Draw(bTx, new Rectangle(310,
                Game.Resolution.Y - 105, bTx.Width / 2, bTx.Height / 2), Color.White);

            SpriteBatch.DrawString(font,
                "Enter",
                new Vector2(Game.Resolution.X - 300,
                    Game.Resolution.Y - 100),
                Color.DarkGreen);
            
            SpriteBatch.DrawString(font,
                "Exit",
                new Vector2(250,
                    Game.Resolution.Y - 100),
                Color.DarkRed);
            //indicadores
            SpriteBatch.Draw(circGreenTx, bodyPos + new Vector2(184, 260),
                Color.White * greenAlpha);
            SpriteBatch.Draw(circRedTx, bodyPos + new Vector2(184, 260),
                Color.White * redAlpha);
            SpriteBatch.Draw(circYellowTx, bodyPos + new Vector2(184, 260),
                Color.White * yellowAlpha);
            SpriteBatch.Draw(coverTx, bodyPos + new Vector2(182, 281), Color.White);
            //animaciones de nubes
            for (int i = 0; i < 4; i++)
            {
                if (aCloudMove[i])
                {
                    // Clouds are drawn around their centre so scaling grows them outward from the
                    // middle rather than from the top-left corner.
                    SpriteBatch.Draw(cloudTx, aCloudPosition[i] +
                        new Vector2(cloudTx.Width / 2, cloudTx.Height / 2),
                        new Rectangle(0, 0, cloudTx.Width, cloudTx.Height),
                        Color.White * aCloudAlpha[i], 0,
                        new Vector2(cloudTx.Width / 2, cloudTx.Height / 2),
                        aCloudScale[i], SpriteEffects.None, 1f);
                }
                if (bCloudMove[i])
                {
                    SpriteBatch.Draw(cloudTx, bCloudPosition[i]  +
                        new Vector2(cloudTx.Width / 2, cloudTx.Height / 2),
                        new Rectangle(0, 0, cloudTx.Width, cloudTx.Height),
                        Color.White * bCloudAlpha[i], 0,
                        new Vector2(cloudTx.Width / 2, cloudTx.Height / 2),
                        bCloudScale[i], SpriteEffects.None, 1f);
                }
            }
            // Each gauge is positioned relative to bodyPos and rotated about its own centre, so
            // the needle turns in place.
            SpriteBatch.Draw(gaugeBigTx,
                bodyPos + new Vector2(243, 172) +
                new Vector2(gaugeBigTx.Width / 2, gaugeBigTx.Height / 2),
                new Rectangle(0, 0, gaugeBigTx.Width, gaugeBigTx.Height),
                Color.White, gaugeBigRotation,
                new Vector2(gaugeBigTx.Width / 2, gaugeBigTx.Height / 2),
                1, SpriteEffects.None, 1);
            SpriteBatch.Draw(gaugeSmallBlueTx,
                bodyPos + new Vector2(210, 180) +
                new Vector2(gaugeSmallBlueTx.Width / 2, gaugeSmallBlueTx.Height / 2),
                new Rectangle(0, 0, gaugeSmallBlueTx.Width, gaugeSmallBlueTx.Height),
                Color.White, gaugeSmallBlueRotation,
                new Vector2(gaugeSmallBlueTx.Width / 2, gaugeSmallBlueTx.Height / 2),
                1, SpriteEffects.None, 1);
            SpriteBatch.Draw(gaugeSmallRedTx,
                bodyPos + new Vector2(143, 220) +
                new Vector2(gaugeSmallRedTx.Width / 2, gaugeSmallRedTx.Height / 2),
                new Rectangle(0, 0, gaugeSmallRedTx.Width, gaugeSmallRedTx.Height),
                Color.White, gaugeSmallRedRotation1,
                new Vector2(gaugeSmallRedTx.Width / 2, gaugeSmallRedTx.Height / 2),
                1, SpriteEffects.None, 1);
            SpriteBatch.Draw(gaugeSmallRedTx,
                bodyPos + new Vector2(170, 220) +
                new Vector2(gaugeSmallRedTx.Width / 2, gaugeSmallRedTx.Height / 2),
                new Rectangle(0, 0, gaugeSmallRedTx.Width, gaugeSmallRedTx.Height),
                Color.White, gaugeSmallRedRotation2,
                new Vector2(gaugeSmallRedTx.Width / 2, gaugeSmallRedTx.Height / 2),
                1, SpriteEffects.None, 1);
            
            // These extra small red gauges reuse the first two small red angles, so they move in
            // step with them.
            SpriteBatch.Draw(gaugeSmallRedTx,
                bodyPos + new Vector2(369, 123) +
                new Vector2(gaugeSmallRedTx.Width / 2, gaugeSmallRedTx.Height / 2),
                new Rectangle(0, 0, gaugeSmallRedTx.Width, gaugeSmallRedTx.Height),
                Color.White, gaugeSmallRedRotation1,
                new Vector2(gaugeSmallRedTx.Width / 2, gaugeSmallRedTx.Height / 2),
                1, SpriteEffects.None, 1);
            
            SpriteBatch.Draw(gaugeSmallRedTx,
                bodyPos + new Vector2(369, 150) +
                new Vector2(gaugeSmallRedTx.Width / 2, gaugeSmallRedTx.Height / 2),
                new Rectangle(0, 0, gaugeSmallRedTx.Width, gaugeSmallRedTx.Height),
                Color.White, gaugeSmallRedRotation2,
                new Vector2(gaugeSmallRedTx.Width / 2, gaugeSmallRedTx.Height / 2),
                1, SpriteEffects.None, 1);
            //controlar el alto del led
            Rectangle ledRect = new Rectangle((int)ledBluePos.X, (int)ledBluePos.Y,
                    ledBlueTx.Width, (int)ledY);
            // The LED's height shrinks by 0.1 px per Draw call and then jumps back to full height.
            // The rectangle above is built before this change, so each frame shows the previous
            // height, squashed down from the top.
            if (ledY > 1)
            {
                ledY -= 0.1f;
            }
            else
            {
                ledY = ledBlueTx.Height;
            }
            SpriteBatch.Draw(ledBlueTx, ledRect, Color.White);

            // Drawn every frame; while exitAlpha is 0 it adds nothing visible.
            SpriteBatch.Draw(bkBlueTx, backgroundRct, Color.White * exitAlpha);
            if (introAlpha > 0)
            {
                // Skipped once introAlpha reaches 0, so the finished logo fade costs no draw call.
                SpriteBatch.Draw(DAlogoTx, backgroundRct, Color.White * introAlpha);
            }
            base.Draw(gameTime);
        }

        /// <summary>
        /// Restarts the song and rewinds the overlay fades, belts, wheel frames, wait timer and
        /// skip or exit flags. Goods, clouds, credits, gauges, circuit lights and the LED keep
        /// their current state, so the scene resumes mid-animation.
        /// </summary>
        public override void Reset()
        {
            MediaPlayer.Stop();
            MediaPlayer.Play(forest);
            MediaPlayer.IsRepeating = true;
            introAlpha = 1;
            exitAlpha = 0;

            beltTopPos = beltTopInitPos;
            beltBottomPos = beltBottomInitPos;
            blueWheelIndex = 0;
            redWheelIndex = 0;
            skipWasEntered = false;
            startedBgSong = false;
            waitPassedBool = false;
            exitBool = false;
            waitIntroTimer = 0;
        }
        #endregion
    }
}
