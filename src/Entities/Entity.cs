/*
 * Base class for everything placed on a map. It keeps position in tile units (X is the horizontal
 * centre, Y the bottom edge), speeds, state flags and a sprite, and reads optional JSON data
 * through SetProperties during construction. Jump, Move, Run and Crouch only record intent.
 * Physics.Resolve reads MoveDir, Running, JumpInputEnded and the speeds, moves the entity, and
 * sets OnGround and Skidding and calls Land. Update consumes the jump request, clears MoveDir and
 * Running, and advances the animation. Render picks a texture through GetTex and then clears
 * Skidding and crouching, so those, like MoveDir and Running, must be requested again every frame.
 */
using System;
using System.Linq;
using Franca;
using Franca.Serialization;
using SuperBernieWorld.Maps;
using SuperBernieWorld.Sprites;

namespace SuperBernieWorld.Entities
{
    public abstract class Entity
    {
        private static RNG idleRandom = new RNG();
        /// <summary>
        /// One twentieth of a second, which is 50 ms. Each time OnGround is set to true,
        /// jumpTimeout is pushed this far ahead, so a jump pressed up to 50 ms after the last
        /// grounded physics step is still accepted by Update.
        /// </summary>
        private static TimeSpan jumpBuffer = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 20);

        protected double frame;
        protected string data;

        private Sprite sprite;
        private bool moving;
        private bool jumping;
        /// <summary>
        /// Jump request for the current frame as written by Jump: 0 means none, 1 a fresh press and
        /// 2 held. Update reads it and then resets it to 0, so only a press made since the previous
        /// Update can start a jump.
        /// </summary>
        private int jumpingThisFrame;
        private bool onGround;
        private TimeSpan jumpTimeout;
        private bool crouching;
        protected Coroutines.Coroutine<int> deathCo;
        private int nextIdle = idleRandom.Next(45, 180);

        protected CollisionBoxStyle collisionStyle;

        /// <summary>
        /// Speed and gravity scalars start at 1, and physics, killing, mirroring and collision
        /// start enabled. Data that fails to parse is swallowed by the empty catch, leaving those
        /// defaults. SetProperties is virtual and called here, so an override in a derived class
        /// runs before that class's own constructor body.
        /// </summary>
        public Entity(Sprite sprite, string data, Vector2 pos)
        {
            this.sprite = sprite;
            this.data = data;

            this.X = pos.X;
            this.Y = pos.Y;

            this.SpeedScalar = 1;
            this.GravityScalar = 1;

            this.ApplyPhysics = true;
            this.CanBeKilled = true;
            this.RenderOffset = new Vector2(0, 1);
            this.CanMirror = true;
            this.CanCollide = true;

            JsonValue blob = null;
            if (!data.IsNullOrEmpty())
            {
                try
                {
                    blob = Json.Parse(data);
                }
                catch
                {
                }
            }

            if (blob != null)
                this.SetProperties(blob);
        }

        public abstract bool ApplyMovementPhysics { get; }

        public bool Moving
        {
            get { return moving; }
            set
            {
                if (moving != value)
                {
                    moving = value;
                    frame = 0;
                }
            }
        }

        public bool Jumping
        {
            get { return jumping; }
            set
            {
                if (jumping != value)
                {
                    jumping = value;
                    frame = 0;
                }
            }
        }

        public double X { get; set; }
        public double Y { get; set; }

        public double SpeedX { get; set; }
        public double SpeedY { get; set; }

        /// <summary>
        /// Becomes true in Update when a jump is under way and no jump input arrived that frame.
        /// Physics.Resolve then switches from the weaker rising gravity to full Gravity, which
        /// shortens the jump.
        /// </summary>
        public bool JumpInputEnded { get; protected set; }

        public int MoveDir { get; protected set; }

        public bool Activated { get; protected set; }
        public bool Mirror { get; protected set; }
        public bool Running { get; protected set; }
        public bool Skidding { get; set; }

        /// <summary>
        /// Physics.Resolve assigns this on every substep, and each true assignment refreshes the
        /// jump grace window, so the window ends 50 ms after the entity was last on the ground.
        /// </summary>
        public bool OnGround
        {
            get { return onGround; }
            set
            {
                onGround = value;
                if (onGround)
                    jumpTimeout = Time.Game + jumpBuffer;
            }
        }
        public bool ApplyPhysics { get; set; }

        public double SpeedScalar { get; set; }
        
        public BaseAI AI { get; protected set; }

        public Sprite Sprite { get { return sprite; } protected set { sprite = value; } }
        public bool DrawUnder { get; set; }

        public Vector2 RenderOffset { get; set; }

        public bool DoNotAutoActivate { get; set; }
        public bool Dying { get; protected set; }
        public bool Dead { get; set; }
        public bool Invulnerable { get; set; }
        public bool ApplyDeathPhysics { get; set; }

        public MapInstance Map { get; set; }
        public bool CanBeKilled { get; set; }
        public virtual int Points { get { return 250; } }
        public bool DeathAudioPlayed { get; set; }
        public virtual bool IsEnemy { get { return true; } }
        public bool CanMirror { get; set; }

        public double GravityScalar { get; set; }
        public bool CanCollide { get; set; }
        public bool Flipped { get; set; }

        public virtual void SetProperties(JsonValue json)
        {
            if (json.ContainsKey("flip"))
                this.Mirror = (bool)json["flip"];
        }

        public void SetAI(BaseAI ai)
        {
            this.AI = ai;
        }

        protected abstract BaseAI CreateAI();
        public abstract Entity Clone();

        public virtual void TickAI()
        {
            if (this.AI != null && this.Activated)
                this.AI.Tick();
        }

        public virtual void Activate()
        {
            if (this.Activated)
                return;
            this.Activated = true;
            this.AI = CreateAI();
            if (this.AI != null)
                this.AI.OnActivate();
        }

        /// <summary>
        /// Dying entities skip input and animation here. With a deathCo they resume it each frame
        /// until it ends; without one they are marked Dead once Y reaches 18.
        /// </summary>
        public virtual void Update()
        {
            if (Dead)
                return;

            if (Dying)
            {
                if (deathCo != null)
                {
                    deathCo.Resume();
                    if (deathCo.Status == Coroutines.CoStatus.Ended)
                        Dead = true;
                }
                else if (Y >= 18)
                    Dead = true;
                return;
            }

            // A jump starts only on a fresh press (value 1, not a held 2), and only inside the
            // grace window after the last grounded step unless Core.AntiGrav is set.
            if (jumpingThisFrame == 1 && (Time.Game <= jumpTimeout || Core.AntiGrav))
            {
                Jumping = true;
                JumpInputEnded = false;
                // Faster horizontal movement gives a higher jump: upward speed is 0.075 plus half
                // of how far |SpeedX| exceeds 0.025. For SpeedX 0.1 that is 0.1 - 0.025 = 0.075,
                // half is 0.0375, so SpeedY = -0.1125. At |SpeedX| 0.025 or less it is -0.075.
                this.SpeedY = -.075 - Math.Max(0, (Math.Abs(this.SpeedX) - .025)) * .5;
                this.OnJump();
            }

            if (this.Jumping && jumpingThisFrame == 0)
                this.JumpInputEnded = true;

            jumpingThisFrame = 0;

            this.MoveDir = 0;
            this.Running = false;

            if (CanMirror)
            {
                if (this.SpeedX > 0)
                    this.Mirror = false;
                else if (this.SpeedX < 0)
                    this.Mirror = true;
            }

            this.Moving = !(this.SpeedX == 0);

            Animate();
        }

        protected virtual void OnJump()
        {
        }

        public virtual void Animate()
        {
            // Adds 10 frames per second of game time, scaled by SpeedScalar; at SpeedScalar 1 and
            // a 1/60 s frame that is about 0.167.
            this.frame += this.SpeedScalar * Time.GameElapsed.TotalSeconds * 10;
        }

        public void Jump(bool held)
        {
            jumpingThisFrame = held ? 2 : 1;
        }

        /// <summary>
        /// Only sprites taller than one tile can crouch. The flag lasts until Render clears it, and
        /// meanwhile it halves the height used by GetHitbox and GetCollisionInfo.
        /// </summary>
        public void Crouch()
        {
            if (sprite != null && sprite.SizeY > 1)
                this.crouching = true;
        }

        public void Move(InputDirection dir)
        {
            // While crouching on the ground, Left and Right are ignored and MoveDir keeps its
            // value. None clears it, and any other direction leaves it unchanged.
            bool canMove = !crouching || !OnGround;

            if (dir == InputDirection.Right && canMove)
                this.MoveDir = 1;
            else if (dir == InputDirection.Left && canMove)
                this.MoveDir = -1;
            else if (dir == InputDirection.None)
                this.MoveDir = 0;
        }

        public virtual void Land()
        {
            Jumping = false;

            if (AI != null)
                AI.OnLand();
        }

        public void Face(Direction dir)
        {
            if (crouching)
                return;
            switch (dir)
            {
                case Direction.Left:
                    this.Mirror = true;
                    break;
                case Direction.Right:
                    this.Mirror = false;
                    break;
            }
        }

        public virtual bool Stomped()
        {
            return false;
        }

        /// <summary>
        /// Physics keeps moving a dying entity through ApplyDeathPhysics, starting with a small
        /// upward speed of -0.05. Points are added on every call, and shell entities are also told
        /// through their ShellState.
        /// </summary>
        public virtual void Die()
        {
            this.Dying = true;
            this.ApplyDeathPhysics = true;
            this.SpeedY = -.05;
            Score.Value += Points;
            (this as IShellEntity)?.ShellState.Died();
        }

        public void Run()
        {
            Running = true;
        }

        /// <summary>
        /// Physics multiplies acceleration and the horizontal speed cap by this, so running raises
        /// the cap per step from 0.1 / 4 = 0.025 to 0.1 * 1.7 / 4 = 0.0425.
        /// </summary>
        public double GetRunScalar()
        {
            return Running ? 1.7 : 1;
        }

        public void Flip()
        {
            Mirror = !Mirror;
        }

        /// <summary>
        /// Texture priority runs dying, crouching, jumping (rising while SpeedY is negative,
        /// otherwise falling), moving (skidding or walking), Bernie's idle, then standing.
        /// </summary>
        protected virtual SubTexture GetTex()
        {
            if (Dying)
                return sprite.GetDying(frame);
            if (crouching)
                return sprite.GetCrouching(frame);
            if (Jumping)
            {
                if (SpeedY < 0)
                    return sprite.GetJumping(frame);
                else
                    return sprite.GetFalling(frame);
            }
            if (Moving)
            {
                if (Skidding)
                    return sprite.GetSkidding(frame);
                else
                    return sprite.GetMoving(frame);
            }
            if (this is Bernie)
            {
                // Once frame passes nextIdle it is set to -4, and idle frames are shown while it
                // stays negative. At SpeedScalar 1 that lasts 4 / 10 = 0.4 s, after which counting
                // restarts toward a freshly drawn nextIdle between the bounds 45 and 180.
                if (frame > nextIdle)
                {
                    frame = -4;
                    nextIdle = idleRandom.Next(45, 180);
                    return sprite.GetIdle(frame);
                }
                else if (frame < 0)
                    return sprite.GetIdle(frame);
            }

            return sprite.GetStanding(frame);
        }

        protected virtual Color GetEntityColor(double alpha) => Color.White * alpha;

        public void Render(SpriteBatch batch, Vector2 pos)
        {
            if (sprite != null)
            {
                double alpha = Invulnerable ? Calc.Wave(Time.Real.TotalSeconds * 15 * Math.PI) : 1;
                var tint = GetEntityColor(alpha);

                var tex = this.GetTex();

                // With a popup AI only the top VisibleHeight rows of the texture are drawn,
                // nothing when that height is 0 or less, and RenderOffset is not applied.
                var popup = this.AI as AIPopup;
                
                var effects = (Mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None) 
                            | (Flipped ? SpriteEffects.FlipVertically : SpriteEffects.None);
                if (popup != null)
                {
                    if (popup.VisibleHeight > 0)
                    {
                        batch.DrawSrc(tex, new RectangleF(0, 0, tex.Width, popup.VisibleHeight), pos - new Vector2(tex.Width / 2, tex.Height - 1), tint, effects);
                    }
                }
                else
                {
                    batch.Draw(tex, pos - new Vector2(tex.Width / 2f, tex.Height) + RenderOffset, tint, effects);
                }
            }

            // Cleared after every draw, even with no sprite, so Physics and Crouch must set them
            // again before the next Render.
            Skidding = false;
            crouching = false;
        }

        /// <summary>
        /// Pixel box used for entity-to-entity overlap. For a 1 x 2 tile sprite, height 2 is cut by
        /// a quarter to 1.5, widthR = 1 - 0.375 = 0.625 and heightR = 1.5 - 0.25 = 1.25. The box
        /// spans X ± 0.3125 and Y - 1.25 to Y, then is multiplied by Core.TileSize and floored.
        /// </summary>
        public virtual Rectangle GetHitbox()
        {
            double width = (sprite != null ? sprite.SizeX : 1);
            double height = (sprite != null ? sprite.SizeY : 1);

            if (crouching)
                height /= 2;

            height -= .25f * height;

            double widthR = width - 1.5 / 4f;
            double heightR = height - 1 / 4f;

            return Rectangle.FromLTRB
                (Calc.Floor((this.X - widthR / 2) * Core.TileSize),
                 Calc.Floor((this.Y - heightR) * Core.TileSize),
                 Calc.Floor((this.X + widthR / 2) * Core.TileSize),
                 Calc.Floor((this.Y) * Core.TileSize));
        }

        /// <summary>
        /// Builds three boxes in tile units for Physics.Resolve. Volume covers the whole
        /// (crouch-halved) sprite and selects the tiles GetCollisions returns. CollisionH is used
        /// for sideways pushes and collisionV for floors and ceilings.
        /// </summary>
        public void GetCollisionInfo(out Rectangle volume, out RectangleF collisionH, out RectangleF collisionV)
        {
            double width = (sprite != null ? sprite.SizeX : 1);
            double height = (sprite != null ? sprite.SizeY : 1);

            if (crouching)
                height /= 2;

            volume = Rectangle.FromLTRB(Calc.Floor(this.X - width / 2), Calc.Floor(this.Y - height), Calc.Ceiling(this.X + width / 2), Calc.Ceiling(this.Y));

            switch (this.collisionStyle)
            {
                case CollisionBoxStyle.Default:
                    {
                        // For a 1 x 2 sprite, height becomes 2 - 0.75 = 1.25. CollisionH is 0.625
                        // wide and 0.875 tall, inset 0.1875 top and bottom, so it runs from Y -
                        // 1.0625 to Y - 0.1875. CollisionV is 0.5 wide and reaches from Y - 1.25
                        // down to Y, so only it touches the floor.
                        height -= 1.5 / 4f * height;

                        double widthR = width - 1.5 / 4f;
                        double heightR = height - 1.5 / 4f;
                        collisionH = RectangleF.FromLTRB(
                            this.X - widthR / 2,
                            this.Y - height + (height - heightR) / 2,
                            this.X + widthR / 2,
                            this.Y - (height - heightR) / 2);

                        widthR = width - 1 / 2f;
                        heightR = height - 0;
                        collisionV = RectangleF.FromLTRB(
                            this.X - widthR / 2,
                            this.Y - heightR,
                            this.X + widthR / 2,
                            this.Y - 0);
                    }
                    break;
                // Any style other than Default gets these half-size boxes, both centred
                // vertically. For a 1 x 1 sprite, collisionV spans Y - 0.75 to Y - 0.25 and
                // collisionH spans Y - 0.625 to Y - 0.375.
                case CollisionBoxStyle.Projectile:
                default:
                    {
                        double widthR = width / 2;
                        double heightR = height / 2 - 1 / 4f;
                        collisionH = RectangleF.FromLTRB(
                            this.X - widthR / 2,
                            this.Y - height + (height - heightR) / 2,
                            this.X + widthR / 2,
                            this.Y - (height - heightR) / 2);

                        widthR = width / 2 - 1 / 4f;
                        heightR = height / 2 - 0;
                        collisionV = RectangleF.FromLTRB(
                            this.X - widthR / 2,
                            this.Y - height + (height - heightR) / 2,
                            this.X + widthR / 2,
                            this.Y - (height - heightR) / 2);
                    }
                    break;
            }
        }

        public void SetSprite(Sprite sprite)
        {
            this.sprite = sprite;
        }

        public static Vector2 PositionFromArea(Rectangle area)
        {
            return new Vector2(area.Left + area.Width / 2, area.Bottom);
        }

        /// <summary>
        /// Centres X on its tile and rounds Y to the nearest row: (3.9, 7.4) becomes (3.5, 7).
        /// </summary>
        public static Vector2 SnapPositionToTile(Vector2 pos)
        {
            return new Vector2(Calc.Floor(pos.X) + .5f, Calc.Round(pos.Y));
        }
    }
}
