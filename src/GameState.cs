/*
 * Holds the whole saved state of one town (player, couples, characters, buildings, map, time,
 * inboxes, planned events, jobs and IDs) and the operations that keep those collections consistent
 * with one another. Init builds a fresh town, or one that carries the player, time, stats and
 * kitty over from a previous state. It needs the simulation, database access and map ready before
 * SetupStartBuildings places the HQ, the place of interest, the roads and an optional starter
 * house. Moving couples in or out, and removing buildings, touch schedules, opinions, problems,
 * planned events, messages and house interiors in a fixed order, then trigger a full schedule
 * update. Character lookups search the couples, old couples, temporary, place-of-interest and
 * kitty collections in turn.
 */
using System;
using FullSerializer;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Serialization goes through GameStateProcessor; fields marked fsIgnore are not saved, and private
/// fields marked fsProperty are saved even though they are not public.
/// </summary>
[fsObject(Processor = typeof(GameStateProcessor))]
public class GameState
    {
        public Player player = new Player();

        /// <summary>
        /// Couples currently living in town; GetFullListOfCharacters and DoesCharacterLiveInTown
        /// read from here.
        /// </summary>
        public BetterList<CharacterCouple> couples = new BetterList<CharacterCouple>();
        /// <summary>
        /// Applicant couples, capped at four by AddPendingCouple and cleared by EndDay once more
        /// than one couple is allowed.
        /// </summary>
        public BetterList<CharacterCouple> pendingCouples = new BetterList<CharacterCouple>();
        /// <summary>
        /// Couples that have left town, added by RemoveCoupleFromTown; GetCharacterByID still finds
        /// their characters.
        /// </summary>
        public BetterList<CharacterCouple> oldCouples = new BetterList<CharacterCouple>();
        /// <summary>
        /// Characters kept only for a while; StartNewDay drops any whose History shows a move-out
        /// more than 21 days ago.
        /// </summary>
        public BetterList<Character> temporaryCharacters = new BetterList<Character>();
        /// <summary>
        /// One character per place-of-interest location, keyed by the location's town key and
        /// created on demand.
        /// </summary>
        public Dictionary<string, Character> placeOfInterestCharacters = new Dictionary<string, Character>();
        public Dictionary<int, HomeCouplePictureData> couplePictures = new Dictionary<int, HomeCouplePictureData>();
        public BetterList<CharacterRelation> relatedCharacters = new BetterList<CharacterRelation>();

        /// <summary>
        /// Not saved; StartNewDay clears it each day.
        /// </summary>
        [fsIgnore]
        public BetterList<Character> singleCharacters = new BetterList<Character>();

        public string townName = string.Empty;
        /// <summary>
        /// Set by Init to the town name of the previous state when one is passed in.
        /// </summary>
        public string oldTownName = string.Empty;

        public Dictionary<string, OnlinePlayerGameWorldData> onlinePlayerToCharacterDict = new Dictionary<string, OnlinePlayerGameWorldData>();
        public BetterList<HouseInterior> houseInteriors = new BetterList<HouseInterior>();

        public GameSimulation gameSimulation = new GameSimulation();

        public WeeklyProgress weeklyProgress = new WeeklyProgress();

        public Database database = new Database();

        public StoryManager storyManager = new StoryManager();

        public GameTime gameTime = new GameTime();
        /// <summary>
        /// Stays at MinValue until Init copies the game clock's current time into it.
        /// </summary>
        public DateTime gameTimeStartTime = DateTime.MinValue;

        public LetterInbox letterInbox = new LetterInbox();
        public PrivateMessageInbox privateMessageInbox = new PrivateMessageInbox();

        public BetterList<PlannedEvent> plannedEvents = new BetterList<PlannedEvent>();

        /// <summary>
        /// Every ID handed out by GenerateID, saved so that reloaded games never reuse one.
        /// </summary>
        [fsProperty]
        private HashSet<int> IDList = new HashSet<int>();

        /// <summary>
        /// Jobs offered so far; AddPotentialJob prunes expired ones that no job interview event
        /// still refers to.
        /// </summary>
        [fsProperty]
        private BetterList<Job> potentialJobs = new BetterList<Job>();

        /// <summary>
        /// Set to the building just added by AddBuildingToKittyville, and cleared when that
        /// building is removed or after start-up setup.
        /// </summary>
        [fsIgnore]
        public Building currentBuilding = null;
        [fsIgnore]
        public DBAccess dbAccess = null;

        public KittyvilleSaveParameters kittyvilleParameters = new KittyvilleSaveParameters();

        public Stats stats = new Stats();

        public bool isLastDayOfWeek = false;
        public bool isStartOfNewWeek = false;

        /// <summary>
        /// When set, MoveCoupleIntoBuilding makes each newly arriving character an acquaintance of
        /// every character in the other couples.
        /// </summary>
        [fsIgnore]
        public bool makeFriendsOnMoveIn = false;
        public Character kitty = null;
        [fsIgnore]
        public CharacterCouple currentCouple = null;
        [fsIgnore]
        public Character client = null;
        [fsIgnore]
        public Character otherCharacter = null; // This is the second character of the couple that is not in focus right now
        [fsIgnore]
        public CharacterCouple movingCouple = null;

        /// <summary>
        /// Pictures keyed by the random content ID that AddDatabasePictureContent assigns.
        /// </summary>
        [fsProperty]
        private Dictionary<int, TimelinePicture> databasePictureContentDict = new Dictionary<int, TimelinePicture>();

        /// <summary>
        /// Null until Init creates it, so kittyvilleBuildings and every building helper need Init
        /// to have run first.
        /// </summary>
        public GameMap map = null;

        [fsIgnore]
        public GameMap.Obstacle currentObstacle;

        /// <summary>
        /// Reads straight through to the map's building list, so the list is never stored twice.
        /// </summary>
        public BetterList<Building> kittyvilleBuildings
        {
            get
            {
                return this.map.buildings;
            }
        }
		
		[fsIgnore]
        public PlannedEvent currentEvent;
		
		public DateTime lastTimeApplicationReceived = DateTime.MinValue;
        public int flyingBonusStreak = 0;
        public bool hasMapRockBonusToday = false;

        public BetterList<bool> doPanicScenarioList = new BetterList<bool>();
        public BetterList<string> potentialPanicScenario = new BetterList<string>();
        public string lastPanicScenario = string.Empty;
        public BetterList<string> potentialNPCPanicScenario = new BetterList<string>();
        public DateTime lastTimeCatAppearedAtLocation = DateTime.MinValue;

        public DateTime lastTimeFlyingBonusAppeared = DateTime.MinValue;
        public DateTime lastRainDate = DateTime.MinValue;
        public bool isRaining = false;
        public bool didRainOnPreviousDay = false;

        /// <summary>
        /// Salesman fields are among those Init carries over from a previous state.
        /// </summary>
        public int salesmanVisitDay = 0;
        public bool salesmanVisitedThisWeek = true;
        public bool metSalesman = false;

        public bool hasFailedEndGameScenario = false;
        public bool endGameScenarioComplete = false;

        public DateTime lastTimePlaceOfInterestPostedStatus;

        /// <summary>
        /// Init switches this on for every new or carried-over town.
        /// </summary>
        public bool isTrackingLocationVisits = false;

        #region Initialisation

        /// <summary>
        /// With a previous state, the player, clock, stats, kitty and salesman fields are reused
        /// and the map level is reset to 1; without one, a new clock, player and kitty are made.
        /// The order matters: the simulation and dbAccess must exist before SetupStartBuildings,
        /// because AddBuildingToKittyville updates schedules and may write new place-of-interest
        /// characters to the database.
        /// </summary>
        public void Init(GameState previousGameState = null)
        {
            DebugUtils.enableLogging = false;

            if (previousGameState != null)
            {
                player = previousGameState.player;
                gameTime = previousGameState.gameTime;
                stats = previousGameState.stats;
                kitty = previousGameState.kitty;
                salesmanVisitDay = previousGameState.salesmanVisitDay;
                salesmanVisitedThisWeek = previousGameState.salesmanVisitedThisWeek;
                metSalesman = previousGameState.metSalesman;

                // The carried-over player starts the new town at map level 1.
                player.progression.currentMapLevel = 1;
                oldTownName = previousGameState.townName;
            }

            if (previousGameState == null)
            {
                // A brand new game starts its clock through Init with 12.
                gameTime.Init(12);
            }

            gameSimulation.Init(this);
            database.Init();
            // Created after database.Init so that it wraps an initialised database.
            dbAccess = new DBAccess(database);

            if (previousGameState == null)
            {
                player.Init(this);
            }
            
            // Start, rain and flying-bonus times are all taken from the clock, which is either
            // carried over or freshly initialised above.
            gameTimeStartTime = gameTime.CurrentDateTime;
            lastRainDate = gameTimeStartTime.Date;
            lastTimeFlyingBonusAppeared = gameTimeStartTime;

            isTrackingLocationVisits = true;

            // The map must exist before SetupStartBuildings, which calls map.Init on it.
            map = new GameMap(this);

            #region Create buildings (HQ, PoI) 
            // The starter house is only built for a brand new game; a carried-over town gets just
            // the HQ, the place of interest and the roads.
            SetupStartBuildings(previousGameState == null);
            #endregion
            
            kittyvilleParameters.gameTimeWhenLastVisited = gameTime.CurrentDateTime;

            if (previousGameState == null)
            {
                // Create kitty
                CreateCharacters createCharacters = new CreateCharacters();
                kitty = createCharacters.MakeKittyCharacter();
            }

            // A new name is generated even when a previous state is passed in; that state's name
            // survives only in oldTownName.
            townName = TownNameGenerator.GenerateTownName();

            // Mailbox
            letterInbox.Init();
        }

        /// <summary>
        /// Lays out the start of the map: a 2x2 HQ at (0,0), a 1x1 place of interest just past the
        /// map bounds on a random side, a short road beside the HQ, a 28-cell road running away
        /// from the place of interest, and, if asked, a 1x1 house next to the HQ facing its nearest
        /// road.
        /// </summary>
        public void SetupStartBuildings(bool createStarterHouse)
        {
            map.Init();

            // Bounds are read before any building is added, so the place of interest is placed
            // relative to the initial map.
            Bounds mapBounds = map.GetBounds();

            // HQ
            IntVector2 kittyHQCoords = new IntVector2(0, 0);
            // The HQ footprint covers cells x 0..1 and y 0..1, which the offsets -1 and 2 below
            // sit just outside of.
            Building kittyHQBuilding = AddBuildingToKittyville(kittyHQCoords.x, kittyHQCoords.y, new Vector2(2, 2), BuildingType.KittyHQ, LocationHelper.kittyTowers, false);

            // Place of Interest
            IntVector2 placeOfInterestGridCoords = new IntVector2(0, 0);
            // Picks which axis the place of interest sits on; the roads below follow the same
            // choice.
            bool poiOnHorizontal = false;
            if (UnityEngine.Random.value > 0.5f)
            {
                poiOnHorizontal = true;

                // On right
                placeOfInterestGridCoords.x = (int)mapBounds.max.x + 1;
                // y of -1 or 2 puts the place of interest level with the row just below or just
                // above the HQ's two rows.
                if (UnityEngine.Random.value > 0.5f)
                {
                    placeOfInterestGridCoords.y = -1;
                }
                else
                {
                    placeOfInterestGridCoords.y = 2;
                }
            }
            else
            {
                // On the vertical branch, x of -1 or 2 puts it in the column just left or just
                // right of the HQ's two columns.
                placeOfInterestGridCoords.y = (int)mapBounds.max.y + 1;
                if (UnityEngine.Random.value > 0.5f)
                {
                    // On left
                    placeOfInterestGridCoords.x = -1;
                }
                else
                {
                    // On right
                    placeOfInterestGridCoords.x = 2;
                }
            }

            AddBuildingToKittyville(placeOfInterestGridCoords.x, placeOfInterestGridCoords.y, new Vector2(1, 1), BuildingType.PlaceOfInterest, LocationHelper.outOfTownLocationKey, false);

            // Create road connecting HQ and Place Of Interest
            BetterList<IntVector2> connectionNodes = new BetterList<IntVector2>();
            // The first road is a straight line of four cells beside the HQ, on the side facing
            // the place of interest.
            IntVector2 elbowNode = kittyHQCoords;
            // Example with the place of interest at x 2: the elbow becomes (2,2) and the loop adds
            // (2,2), (2,1), (2,0), (2,-1), a column running right past the HQ.
            if (poiOnHorizontal == false)
            {
                if (placeOfInterestGridCoords.x > 0)
                {
                    elbowNode.x += 2;
                }
                else
                {
                    elbowNode.x -= 1;
                }

                elbowNode.y += 2;
                
                for (int i = 0; i < 4; i++)
                {
                    connectionNodes.Add(new IntVector2(elbowNode.x, elbowNode.y - i));
                }
            }
            else
            {
                // Example with the place of interest at y -1: the elbow becomes (2,-1) and the
                // loop adds (2,-1), (1,-1), (0,-1), (-1,-1), a row under the HQ.
                if (placeOfInterestGridCoords.y > 0)
                {
                    elbowNode.y += 2;
                }
                else
                {
                    elbowNode.y -= 1;
                }

                elbowNode.x += 2;
                
                for (int i = 0; i < 4; i++)
                {
                    connectionNodes.Add(new IntVector2(elbowNode.x - i, elbowNode.y));
                }
            }
            
            // CreateRoad is called with true for this short road and false for the long one below.
            map.CreateRoad(connectionNodes, true);
            // The list is reused for the second road, so it must be emptied first.
            connectionNodes.Clear();
            // The second road starts one cell back toward the origin from the place of interest
            // and runs 28 cells outward along the chosen axis.
            elbowNode = placeOfInterestGridCoords;
            
            if (poiOnHorizontal)
            {
                // Mathf.Sign returns 1 for zero and positive values and -1 for negative ones, so
                // this always steps one cell back toward the origin.
                elbowNode.x -= (int)(1.0f * Mathf.Sign(elbowNode.x));
            }
            else
            {
                elbowNode.y -= (int)(1.0f * Mathf.Sign(elbowNode.y));
            }

            // Example with the place of interest at (6,2) on the horizontal branch: the elbow is
            // (5,2) and the loop adds (5,2) through (32,2).
            for (int i = 0; i < 28; i++)
            {
                if (poiOnHorizontal)
                {
                    connectionNodes.Add(new IntVector2(elbowNode.x + i * Mathf.Sign(placeOfInterestGridCoords.x), elbowNode.y));

                }
                else
                {
                    connectionNodes.Add(new IntVector2(elbowNode.x, elbowNode.y + i * Mathf.Sign(placeOfInterestGridCoords.y)));
                }
            }

            map.CreateRoad(connectionNodes, false);
            
            // Create road connecting to HQ.
            IntVector2 kittyHQGridCoords = map.GetClosestAvailableMapNodeToPoint(kittyHQCoords, true);
            // Joins the road cell nearest the HQ to the place of interest.
            connectionNodes = map.CreateRoadBetweenPoints(kittyHQGridCoords, placeOfInterestGridCoords);
            if (createStarterHouse)
            {
                // Create starter house.
                BetterList<IntVector2> houseConnectionNodes = new BetterList<IntVector2>();
                IntVector2 roadPos;
                // Collects the cells touching the HQ's top and bottom edges; for a 2x2 HQ at (0,0)
                // these are (0,-1), (1,-1), (0,2) and (1,2).
                for (int i = 0; i < kittyHQBuilding.footprintSize.x; i++)
                {
                    // Top
                    roadPos = new IntVector2(kittyHQBuilding.gridPositionX + i, kittyHQBuilding.gridPositionY);
                    // The top row is one cell above the footprint.
                    roadPos.y = kittyHQBuilding.gridPositionY - 1;
                    houseConnectionNodes.Add(roadPos);

                    // Bottom
                    roadPos.y = kittyHQBuilding.gridPositionY + kittyHQBuilding.footprintSize.y;
                    houseConnectionNodes.Add(roadPos);
                }
                // The left and right neighbours, here (-1,0), (-1,1), (2,0) and (2,1); the four
                // diagonal corners are never candidates.
                for (int i = 0; i < kittyHQBuilding.footprintSize.y; i++)
                {
                    // Left
                    roadPos = new IntVector2(kittyHQBuilding.gridPositionX, kittyHQBuilding.gridPositionY + i);
                    roadPos.x = kittyHQBuilding.gridPositionX - 1;
                    houseConnectionNodes.Add(roadPos);

                    // Right
                    roadPos.x = kittyHQBuilding.gridPositionX + kittyHQBuilding.footprintSize.x;
                    houseConnectionNodes.Add(roadPos);
                }
                // Walks backwards so that RemoveAt does not shift entries that have not been
                // checked yet.
                for (int i = houseConnectionNodes.size - 1; i >= 0; i--)
                {
                    IntVector2 point = houseConnectionNodes[i];

                    // Cells outside the map cannot hold a house.
                    if (!(map.mapNodes.ContainsKey(point)))
                    {
                        houseConnectionNodes.RemoveAt(i);
                        continue;
                    }

                    GameMap.MapNode mapNode = map.mapNodes[point];
                    // A cell that is already road is not a house site.
                    if(mapNode.isRoad)
                    {
                        houseConnectionNodes.RemoveAt(i);
                        continue;
                    }

                    // A sqrMagnitude of exactly 1 means the nearest road cell is directly next to
                    // the candidate, not diagonal and not further away.
                    IntVector2 closestRoadNode = map.GetClosestAvailableMapNodeToPoint(point, true);
                    IntVector2 diff = closestRoadNode - point;
                    if (!(Mathf.Approximately(1.0f, diff.sqrMagnitude)))
                    {
                        // The closest road node is too far away to be interesting.
                        // Effectively removing/ignoring this node from the list of valid connection points.
                        houseConnectionNodes.RemoveAt(i);
                        continue;
                    }
                    
                }

                
                // Sort them in ascending order, so now the very top left one is definitely at the front of the list.
                houseConnectionNodes.Sort(
                    delegate (IntVector2 left, IntVector2 right) 
                    {
                        // Orders by y, then x, so the candidate with the smallest y comes first
                        // and ties go to the smaller x.
                        if (left.y < right.y)
                        {
                            return -1;
                        }
                        else if (left.y > right.y)
                        {
                            return 1;
                        }
                        else
                        {
                            if (left.x < right.x)
                            {
                                return -1;
                            }
                            else if (left.x > right.x)
                            {
                                return 1;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    }
                    );

                // The first candidate after sorting becomes the starter house site.
                IntVector2 closestNode = houseConnectionNodes[0];
                
                // A single house cell; this also sets currentBuilding, which is cleared at the end
                // of this method.
                Building starterHouse = AddBuildingToKittyville(closestNode.x, closestNode.y, new Vector2(1, 1), BuildingType.House, "#house001", false);

                // The offset from the house to its nearest road cell decides which way the house
                // faces.
                IntVector2 roadOffset = map.GetClosestAvailableMapNodeToPoint(starterHouse.position, true) - starterHouse.position;

                // The checks run in order x>0, x<0, y>0, y<0, so if both components were non-zero
                // a y check would win; for an adjacent road only one component is non-zero.
                if (roadOffset.x > 0)
                {
                    // road is off to the east
                    starterHouse.facing = MapFacing.NorthEast;
                }
                if (roadOffset.x < 0)
                {
                    // road is off to the west
                    starterHouse.facing = MapFacing.SouthWest;
                }
                if (roadOffset.y > 0)
                {
                    // road is off to north
                    starterHouse.facing = MapFacing.NorthWest;
                }
                if (roadOffset.y < 0)
                {
                    // road is off to south
                    starterHouse.facing = MapFacing.SouthEast;
                }
            }


            // Generate de ground tiles.
            map.GenerateGroundTiles(true);

            // AddBuildingToKittyville leaves the last building it added here, so start-up setup
            // clears it.
            currentBuilding = null;
        }

        #endregion Initialisation

        /// <summary>
        /// Moves the town into a new day: it flags the last day of the week, prunes expired letters
        /// and old temporary characters, and resets the daily rock bonus.
        /// </summary>
        public void StartNewDay()
        {
            // Day 7 from DateHelper counts as the last day of the week; EndDay clears the flag
            // again.
            int currentDay = DateHelper.DayOfWeekAsInt(gameTime.CurrentDateTime.DayOfWeek);

            if(currentDay == 7)
            {
                isLastDayOfWeek = true;
            }

            letterInbox.RemoveExpiredLetters();

            // Runs backwards so that RemoveAt does not skip the next character.
            for (int i = temporaryCharacters.Count - 1; i >= 0; i--)
            {
                // Characters without a History are never pruned here.
                if (temporaryCharacters[i].History != null)
                {
                    // Example: a move-out 22 days before the current time gives 22 > 21 and the
                    // character is dropped; at exactly 21 days it stays.
                    if ((gameTime.CurrentDateTime - temporaryCharacters[i].History.moveOutDateTime).TotalDays > 21)
                    {
                        temporaryCharacters.RemoveAt(i);
                    }
                }
            }

            singleCharacters.Clear();

            hasMapRockBonusToday = false;
            // The rock bonus flag is reset and the map picks a new bonus position for the day.
            map.NewRockCoinBonusPosition();
        }

        /// <summary>
        /// Closes the day; it only touches pending applicants and the last-day flag.
        /// </summary>
        public void EndDay()
        {
            // With a limit of one couple the applicants are kept across days.
            if(player.progression.maxCouples > 1)
            {
                // This is very important so that postgame start doesn't immediately trigger a new app.
                pendingCouples.Clear();
            }

            if(isLastDayOfWeek)
            {
                isLastDayOfWeek = false;
            }
        }

        #region Building helpers

        /// <summary>
        /// Besides placing the building on the map, it clears and rebuilds every character's
        /// schedule and creates the place-of-interest character if one is needed. The new building
        /// is left in currentBuilding.
        /// </summary>
        public Building AddBuildingToKittyville(int gridX, int gridY, Vector2 size, BuildingType buildingType, string spreadsheetKey, bool debug = true)
        {
            Building building = map.CreateBuildingInKittyville(gridX, gridY, size, buildingType, spreadsheetKey, debug);
            
            // Schedules are cleared with the general removal rule and then fully rebuilt, so that
            // they can take the new building into account.
            gameSimulation.ScheduleUpdater.RemoveActivitiesForAllCharacters(new ShouldRemoveActivityDelegate(gameSimulation.ScheduleUpdater.GeneralActivityRemovalFunction));
            
            gameSimulation.ScheduleUpdater.FullUpdateForAllCharacters();

            // Only place-of-interest buildings get a character; other types pass straight through.
            CreatePlaceOfInterestCharacterForBuilding(building);

            currentBuilding = building;
            return building;
        }

        /// <summary>
        /// Removes a building and undoes everything tied to it: schedules, workplaces, opinions,
        /// problems, planned events, job ads and interest plans, then replans later days and
        /// rebuilds all schedules. Only characters in couples are handled, because
        /// GetFullListOfCharacters returns only those.
        /// </summary>
        public void RemoveBuildingFromKittyville(Building building)
        {
            // Rewrites the location of every Work activity in one schedule day that points at the
            // old location.
            System.Action<string, string, ScheduleDay> ChangeWorkplaceForCharacter = delegate (string originalLocation, string newLocation, ScheduleDay day)
            {
                int hour = 0;
                // Walks the day's 24 hours, jumping to the end of each activity found instead of
                // visiting every hour it covers.
                while (hour < 24)
                {
                    ScheduleActivity scheduleActivity = day.GetScheduleActivityForHour(hour);

                    if (scheduleActivity != null)
                    {
                        int activityStart = day.GetActivityStartTime(scheduleActivity);

                        if (scheduleActivity.scheduleType == ScheduleActivityType.Work)
                        {
                            if (ToolBox.StringCompare(scheduleActivity.location, originalLocation))
                            {
                                // Update to new workplace
                                scheduleActivity.location = newLocation;
                            }
                        }

                        // Example: an activity found at hour 9 that started at 8 with duration 4
                        // moves the walk on to hour 12.
                        hour = activityStart + scheduleActivity.duration;
                    }
                    else
                    {
                        hour++;
                    }
                }
            };

            BetterList<Character> allCharacters = GetFullListOfCharacters();

            // Remove and rebuild schedules.
            for (int i = 0; i < allCharacters.Count; i++)
            {
                // Drops this character's activities at the building from the current hour onward.
                allCharacters[i].schedule.RemoveActivitiesAtLocation(building.townKey, gameTime.CurrentHour, false);
                // A character whose fixed workplace is the building is moved out of town, not left
                // without a job.
                if (allCharacters[i].Occupation.locationType == OccupationLocationType.Fixed)
                {
                    if(ToolBox.StringCompare(allCharacters[i].Occupation.location, building.townKey))
                    {
                        // Move character outside Kittyville.
                        allCharacters[i].Occupation.location = LocationHelper.outOfTownLocationKey;
                    }
                }
                // Covers all seven schedule days, so Work activities on later days are moved too.
                for(int j = 0; j < 7; ++j)
                {
                    // Search for down-time activities at this building of workplace...
                    ChangeWorkplaceForCharacter(building.townKey, LocationHelper.outOfTownLocationKey, allCharacters[i].schedule.GetDayByNumber(j));
                }

                // Remove associated opinions/problems
                CharacterOpinion oldPlaceNegativeOpinion = allCharacters[i].Relationships.personalOpinions.Find("town", OpinionType.Location, building.townKey);
                // Only a negative opinion about the removed place is reset; positive or neutral
                // ones are kept.
                if(oldPlaceNegativeOpinion != null && oldPlaceNegativeOpinion.value < 0)
                {
                    oldPlaceNegativeOpinion.Reset();
                }

                // The problem tied to an opinion about this location has its opinion reset as
                // well.
                CharacterProblem oldPlaceNegativeProblem = allCharacters[i].Relationships.problems.GetProblemForOpinionType(OpinionType.Location, "town", building.townKey, false);
                if(oldPlaceNegativeProblem != null)
                {
                    oldPlaceNegativeProblem.problemOpinion.Reset();
                }
            }

            // Remove associated planned event (relationship down / make friends)
            for (int i = plannedEvents.size - 1; i >= 0; i--)
            {
                // The loop runs backwards because matching events are removed at the end of each
                // pass.
                PlannedEvent plannedEvent = plannedEvents[i];
                if (ToolBox.StringCompare(plannedEvent.locationKey, building.townKey))
                {
                    // Relationship meetings that never happened are returned to the not-started
                    // state, so that the action can be taken again.
                    if (plannedEvent.eventType == PlannedEventType.RelationshipUp || plannedEvent.eventType == PlannedEventType.RelationshipDown)
                    {
                        // Update message to be NOT STARTED as we didn't actually meet.
                        PrivateMessageThread thread = privateMessageInbox.GetThreadForCharacter(plannedEvents[i].clientCharacterID);
                        // Finds the character's unfinished message about the other character of
                        // this event.
                        RelationshipThresholdMessage message = thread.Find<RelationshipThresholdMessage>((RelationshipThresholdMessage msg) => msg.subjectCharacterID == plannedEvents[i].otherCharacterID && msg.actionState != ActionMessageState.Finished);
                        message.actionState = ActionMessageState.NotStarted;
                    }
                    else if (plannedEvent.eventType == PlannedEventType.MakeFriends)
                    {
                        // Remove planned activity too
                        Character clientCharacter = GetCharacterByID(plannedEvent.clientCharacterID);
                        // Only the first matching planned activity with the other character is
                        // removed.
                        for (int planIndex = 0; planIndex < clientCharacter.State.plannedActivities.size; ++planIndex)
                        {
                            PlannedActivity activity = clientCharacter.State.plannedActivities[planIndex];
                            if (activity.otherCharacterID == plannedEvent.otherCharacterID)
                            {
                                clientCharacter.State.plannedActivities.RemoveAt(planIndex);
                                break;
                            }
                        }
                    }

                    plannedEvents.RemoveAt(i);
                }
            }

            // Job ads exist only for place-of-interest buildings.
            if (building.buildingType == BuildingType.PlaceOfInterest)
            {
                // Remove associated job ads in DB
                dbAccess.DeleteAllJobAdsForLocation(building.townKey);
            }

            // Remove planned "interest" activities
            BetterList<PlannedActivity> interestActivity = ActivityHelper.GetListOfPlannedActivitiesThatHaveNoLocation(building.townKey);

            // Each interest plan found for the location is removed from its client character's
            // plans.
            for (int i = 0; i < interestActivity.size; i++)
            {
                Character character = GetCharacterByID(interestActivity[i].clientCharacterID);
                character.State.plannedActivities.Remove(interestActivity[i]);
            }

            // Remove the building from the map
            map.RemoveBuilding(building);

            // Replan planned activities on other days that required the removed location and send a message informing the player.
            for (int i = 0; i < allCharacters.Count; i++)
            {
                // Only plans for a day other than today with a real hour, zero or more, are put
                // back on a schedule here.
                BetterList<PlannedActivity> currentPlansList = allCharacters[i].State.plannedActivities;

                for (int j = 0; j < currentPlansList.size; j++)
                {
                    PlannedActivity plannedActivity = currentPlansList[j];
                    ScheduleDay scheduleDayOfActivity = allCharacters[i].schedule.GetDayByNextDayOfWeek(plannedActivity.dayOfWeek);

                    // NOTE: based on DetermineIfActivityIsAllowedTodayAndLater
                    if (scheduleDayOfActivity != allCharacters[i].schedule.Today && plannedActivity.hour >= 0)
                    {
                        // Planned activity for another day
                        ScheduleActivity scheduleActivity = scheduleDayOfActivity.GetScheduleActivityForHour(plannedActivity.hour);

                        // An interest activity that still sits on the schedule for this same key
                        // and the same first other character would end up empty, so it is skipped
                        // and not rescheduled.
                        if (scheduleActivity != null)
                        {
                            if (scheduleActivity.scheduleType == ScheduleActivityType.Interest
                                && ToolBox.StringCompare(scheduleActivity.associatedKey, plannedActivity.associatedKey)
                                && scheduleActivity.otherCharacterIDs.Count > 0
                                && scheduleActivity.otherCharacterIDs[0] == plannedActivity.otherCharacterID
                                )
                            {
                                // Interest Activity that will be empty after building removal - we don't schedule it as "Come back later"
                                continue;
                            }
                        }

                        // A null result from the planner means the activity could not fit on that
                        // day.
                        bool added = gameSimulation.SchedulePlanner.PutPlannedActivityOnSchedule(scheduleDayOfActivity, plannedActivity) != null;
                        if (!added)
                        {
                            // Remove "Go out to eat" planned activity and send notification email that we couldn't fit it in
                            // Could also be a SchedulerFun event (will have no event)
                            PlannedEvent plannedEvent = GetPlannedEventForPlannedActivity(plannedActivity);
                            // Some plans have no matching planned event; the message is sent
                            // either way, with or without an event.
                            if (plannedEvent != null)
                            {
                                plannedEvents.Remove(plannedEvent);
                            }

                            // Send message with delayed response
                            MessageHelper.MakeChangePlansMessage(allCharacters[i], plannedActivity, plannedEvent, scheduleDayOfActivity);
                        }
                    }
                }
            }

            // A removed building keeps no house interior.
            HouseInterior houseInterior = GetHouseInterior(building.townKey);
            if (houseInterior != null)
            {
                houseInteriors.Remove(houseInterior);
            }

            // Rebuilds every schedule once all data linked to the building is gone.
            gameSimulation.ScheduleUpdater.FullUpdateForAllCharacters();

            if (currentBuilding == building)
            {
                currentBuilding = null;
            }
        }

        public Building GetBuilding(string locationKey)
        {
            return map.GetBuilding(locationKey);
        }

        #endregion Building helpers

        #region House interior helpers

        /// <summary>
        /// Linear search by town key; returns the first match, or null if there is none.
        /// </summary>
        public HouseInterior GetHouseInterior(string locationKey)
        {
            for (int i = 0; i < houseInteriors.Count; i++)
            {
                if (ToolBox.StringCompare(houseInteriors[i].townKey, locationKey))
                {
                    return houseInteriors[i];
                }
            }
            return null;
        }

        #endregion House interior helpers

        #region Couple moving in and removing helpers
        /// <summary>
        /// Puts a couple into a building and then always replaces its house interior. A couple not
        /// yet in couples is treated as new; one already there is treated as returning, and only
        /// has its house-related advice, opinions and problems cleared.
        /// </summary>
        public void MoveCoupleIntoBuilding(CharacterCouple couple, Building building)
        {
            building.couple = couple;
            // Membership in couples tells a new arrival apart from a couple that is already known.
            if (!couples.Contains(couple))
            {
                // If couple not in couples list
                couples.Add(couple);

                // Both characters get the same move-in time from the current clock.
                couple.character1.State.SetupForMoveIn(gameTime.CurrentDateTime);
                couple.character2.State.SetupForMoveIn(gameTime.CurrentDateTime);

                gameSimulation.NewCoupleAddedToWorld(couple);
                // Each character is written to the game database, and the returned node ID is
                // stored on it.
                couple.character1.SetDatabaseID(AddCharacterToGameDatabase(couple.character1.GetCharacterID()));
                couple.character2.SetDatabaseID(AddCharacterToGameDatabase(couple.character2.GetCharacterID()));
                GameTools.socialMediaPosting.PostEvent(DBObjectType.MovedToKittyvilleEvent, couple.character1, couple.character2, string.Empty, gameTime.CurrentDateTime);
                gameSimulation.markSocialTimelineAsChanged = true;

                // Records a relationship change for each direction of the pair and also for each
                // character with itself.
                RelationshipDebug.AddRelationshipChange(couple.character1, couple.character2, gameTime.CurrentDateTime);
                RelationshipDebug.AddRelationshipChange(couple.character2, couple.character1, gameTime.CurrentDateTime);
                RelationshipDebug.AddRelationshipChange(couple.character1, couple.character1, gameTime.CurrentDateTime);
                RelationshipDebug.AddRelationshipChange(couple.character2, couple.character2, gameTime.CurrentDateTime);

                if (makeFriendsOnMoveIn)
                {
                    // Make friends
                    CharacterRelationshipUpdater characterRelationshipUpdater = new CharacterRelationshipUpdater();

                    // Every other resident couple contributes four pairings, one for each
                    // character of the new couple with each of its two characters.
                    for (int i = 0; i < couples.size; i++)
                    {
                        if (couples[i] != couple)
                        {
                            Character character1 = couples[i].character1;
                            Character character2 = couples[i].character2;

                            characterRelationshipUpdater.MakeAcquaintances(this, couple.character1, character1, gameTime.CurrentDateTime, ActivityHelper.characterScoring);
                            characterRelationshipUpdater.MakeAcquaintances(this, couple.character1, character2, gameTime.CurrentDateTime, ActivityHelper.characterScoring);
                            characterRelationshipUpdater.MakeAcquaintances(this, couple.character2, character1, gameTime.CurrentDateTime, ActivityHelper.characterScoring);
                            characterRelationshipUpdater.MakeAcquaintances(this, couple.character2, character2, gameTime.CurrentDateTime, ActivityHelper.characterScoring);
                        }
                    }
                }

                // Update town stat
                StatHelper.UpdateTownStat(this, StatStrings.totalCouplesMovedIn);
            }
            else
            {   // Moving back from history
                // Any house advice left from an earlier stay is removed for both characters.
                if(couple.character1.State.adviceTracking.HasAdviceType(AdviceCategory.House))
                {
                    Advice oldAdvice = couple.character1.State.adviceTracking.GetAdviceByCategory(AdviceCategory.House);
                    couple.character1.State.adviceTracking.currentAdviceList.Remove(oldAdvice);
                }
                if(couple.character2.State.adviceTracking.HasAdviceType(AdviceCategory.House))
                {
                    Advice oldAdvice = couple.character2.State.adviceTracking.GetAdviceByCategory(AdviceCategory.House);
                    couple.character2.State.adviceTracking.currentAdviceList.Remove(oldAdvice);
                }

                // Only negative house opinions are reset; positive ones stay.
                CharacterOpinion negativeOpinion1 = couple.character1.Relationships.personalOpinions.Find("town", OpinionType.House, string.Empty);
                if(negativeOpinion1 != null && negativeOpinion1.value < 0)
                {
                    negativeOpinion1.Reset();
                }

                CharacterOpinion negativeOpinion2 = couple.character2.Relationships.personalOpinions.Find("town", OpinionType.House, string.Empty);
                if(negativeOpinion2 != null && negativeOpinion2.value < 0)
                {
                    negativeOpinion2.Reset();
                }

                // House problems have their opinion reset, whatever its value.
                CharacterProblem negativeProblem1 = couple.character1.Relationships.problems.GetProblemForOpinionType(OpinionType.House, false);
                if(negativeProblem1 != null)
                {
                    negativeProblem1.problemOpinion.Reset();
                }

                CharacterProblem negativeProblem2 = couple.character2.Relationships.problems.GetProblemForOpinionType(OpinionType.House, false);
                if(negativeProblem2 != null)
                {
                    negativeProblem2.problemOpinion.Reset();
                }

                // Remove "Ugly house" busy activity.
                gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(couple.character1, new ShouldRemoveActivityDelegate(gameSimulation.ScheduleUpdater.GeneralActivityRemovalFunction));
                gameSimulation.ScheduleUpdater.RemoveActivitiesForCharacter(couple.character2, new ShouldRemoveActivityDelegate(gameSimulation.ScheduleUpdater.GeneralActivityRemovalFunction));

                // After the busy activities are removed, every character's schedule is rebuilt.
                gameSimulation.ScheduleUpdater.FullUpdateForAllCharacters();
            }

            // Any earlier interior of this building is discarded first, so one building holds one
            // interior.
            HouseInterior houseInterior = GetHouseInterior(building.townKey);
            if (houseInterior != null)
            {
                houseInteriors.Remove(houseInterior);
            }

            // The new interior is built from the two characters' outer type numbers, read as
            // stereotypes.
            houseInterior = HouseInteriorCreator.CreateInterior(building.townKey, (StereoType)couple.character1.outerTypeNumber, (StereoType)couple.character2.outerTypeNumber);
            houseInteriors.Add(houseInterior);
        }

        /// <summary>
        /// Posts either an eviction or a break-up event after the couple has left town.
        /// </summary>
        public void RemoveBreakUpCoupleFromTown(CharacterCouple couple, bool evicted = false)
        {
            RemoveCoupleFromTown(couple);
            
            DBObjectType objectType = evicted ? DBObjectType.CoupleEvicted : DBObjectType.CoupleBrokeUpEvent;
            GameTools.socialMediaPosting.PostEvent(objectType, couple.character1, couple.character2, string.Empty, gameTime.CurrentDateTime);
            gameSimulation.markSocialTimelineAsChanged = true;
        }

        /// <summary>
        /// The happy-ever-after flags are set after RemoveCoupleFromTown, which has already
        /// converted both characters to history characters.
        /// </summary>
        public void RemoveFullyLevelledCoupleFromTown(CharacterCouple couple)
        {
            RemoveCoupleFromTown(couple);
            couple.character1.History.happyEverAfter = true;
            couple.character2.History.happyEverAfter = true;
        }

        /// <summary>
        /// Clears affairs, takes the couple out of the simulation, removes each character's town
        /// links, frees the house and moves the couple to oldCouples before converting both
        /// characters to history.
        /// </summary>
        private void RemoveCoupleFromTown(CharacterCouple couple)
        {
            // Remove relationships           
            RemoveAffairForCharacter(couple.character1);
            RemoveAffairForCharacter(couple.character2);

            // The couple leaves the simulation before the per-character cleanup.
            gameSimulation.RemoveCoupleFromSimulation(couple);

            // The couple is still in couples during these calls, so the partner check inside
            // RemoveCharacterFromTown keeps the partners' relationship with each other.
            RemoveCharacterFromTown(couple.character1);
            RemoveCharacterFromTown(couple.character2);
            

            // Every building that points at this couple is released, not just the first one.
            for(int i = 0; i < kittyvilleBuildings.size; ++i)
            {
                if(kittyvilleBuildings[i].couple == couple)
                {
                    kittyvilleBuildings[i].couple = null;
                }
            }

            // Moving the couple to oldCouples keeps its characters reachable through
            // GetCharacterByID.
            couples.Remove(couple);
            oldCouples.Add(couple);

            // The conversion comes last, after all cleanup that reads the characters' live
            // relationships and plans.
            couple.character1.ConvertToHistoryCharacter(gameTime.CurrentDateTime);
            couple.character2.ConvertToHistoryCharacter(gameTime.CurrentDateTime);           
        }
        
        /// <summary>
        /// Cuts a character's ties to the town: their message thread, planned events and stories,
        /// any affair, and the relationships and plans that other couple members hold with them.
        /// Friends who live in town are sent a farewell message.
        /// </summary>
        public void RemoveCharacterFromTown(Character character)
        {
            // Remove message thread
            privateMessageInbox.RemoveThreadForCharacter(character.GetCharacterID());

            // Remove all planned events
            for (int i = plannedEvents.size - 1; i >= 0; i--)
            {
                // Events where the character is either the client or the other character are
                // removed; the loop runs backwards for RemoveAt.
                if (plannedEvents[i].clientCharacterID == character.GetCharacterID() || plannedEvents[i].otherCharacterID == character.GetCharacterID())
                {
                    plannedEvents.RemoveAt(i);
                }
            }

            // Remove STORIES
            storyManager.dataStore.RemoveCharacterContainer(character.GetCharacterID().ToString());

            RemoveAffairForCharacter(character);

            // Relationships are read before other characters drop theirs, so the farewell loop
            // still sees every friend.
            BetterList<CharacterRelationship> allRelations = character.Relationships.GetListOfRelationships();

            // Send message to friends
            for (int i = 0; i < allRelations.Count; i++)
            {
                CharacterRelationship relation = allRelations[i];

                // Only friends with a level above zero who live in town (in a couple or as a
                // place-of-interest character) are told.
                if (relation.relationshipType == CharacterRelationshipType.Friend && relation.level > 0 && DoesCharacterLiveInTown(relation.characterID))
                {
                    Character friendCharacter = GetCharacterByID(relation.characterID);

                    FriendLeftTownMessage friendLeftTownMessage = new FriendLeftTownMessage();
                    friendLeftTownMessage.Create(friendCharacter, character, gameTime.CurrentDateTime);

                    PrivateMessageThread friendThread = privateMessageInbox.GetThreadForCharacter(friendCharacter.GetCharacterID());
                    privateMessageInbox.AddMessageToThread(friendThread, friendLeftTownMessage);
                }
            }

            // Remove relationships for the other characters
            for (int i = 0; i < couples.size; i++)
            {
                // The partner is skipped, so only the partner keeps a relationship with the
                // leaving character.
                if (couples[i].character1.GetCharacterID() != character.Relationships.partnerID)
                {
                    couples[i].character1.Relationships.RemoveRelationshipWithCharacter(character.GetCharacterID());
                }
                if (couples[i].character2.GetCharacterID() != character.Relationships.partnerID)
                {
                    couples[i].character2.Relationships.RemoveRelationshipWithCharacter(character.GetCharacterID());
                }

                // Plans with the leaving character are removed for every couple member, the
                // partner included.
                couples[i].character1.State.RemovePlannedActivitesWithCharacter(character.GetCharacterID());
                couples[i].character2.State.RemovePlannedActivitesWithCharacter(character.GetCharacterID());
            }
        }

        /// <summary>
        /// Clears an affair on both sides; an affairID of 0 means no affair.
        /// </summary>
        private void RemoveAffairForCharacter(Character character)
        {
            if (character.Relationships.affairID != 0)
            {
                Character partnerCharacter = GetCharacterByID(character.Relationships.affairID);

                // Both IDs are set to 0 together, so neither side still points at the other.
                character.Relationships.affairID = 0;
                partnerCharacter.Relationships.affairID = 0;
            }
        }

        #endregion Couple moving in and removing helpers

        #region Pending couple and character helpers
        /// <summary>
        /// Returns false when no stereotype is unlocked or four applicants are already waiting;
        /// otherwise it creates one applicant couple and returns true.
        /// </summary>
        public bool AddPendingCouple()
        {
            if(player.progression.unlockedSterotypes.Count == 0)
            {
                return false;
            }

            // if there aren't too many pending applications
            if (pendingCouples.Count < 4)
            {
                // The limit is 4, so a fifth applicant is never added by this method.
                CreateCharacters createCharacters = new CreateCharacters();
                CharacterCouple pendingCouple = createCharacters.MakeNewApplicantCouple(this);

                pendingCouples.Add(pendingCouple);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds a DBNode to the DB with the character ID as the gameID. Returns the newly created nodeID
        /// </summary>
        /// <param name="characterID"></param>
        /// <returns></returns>
        public int AddCharacterToGameDatabase(int characterID)
        {
            // The node's payload is the JSON of a DBUserData that carries only the character ID as
            // its game ID.
            DBUserData userData = new DBUserData();
            userData.gameID = characterID;

            DBNode characterNode = new DBNode(DBObjectType.User, JsonUtility.ToJson(userData));
            dbAccess.InsertNode(characterNode);

            // The ID is read after InsertNode, which is where the node is stored.
            return characterNode.Id;
        }

        /// <summary>
        /// Returns character stored in couples list (not pending couples)
        /// </summary>
        /// <param name="characterID"></param>
        /// <returns></returns>
        public Character GetCharacterByID(int characterID)
        {
            // Search order is couples, old couples, temporary characters, place-of-interest
            // characters and then the kitty; the first match wins, and pending applicants are
            // never searched.
            for (int i = 0; i < couples.size; i++)
            {
                if (couples[i].character1.GetCharacterID() == characterID)
                {
                    return couples[i].character1;
                }

                if (couples[i].character2.GetCharacterID() == characterID)
                {
                    return couples[i].character2;
                }
            }

            for (int i = 0; i < oldCouples.size; i++)
            {
                if (oldCouples[i].character1.GetCharacterID() == characterID)
                {
                    return oldCouples[i].character1;
                }

                if (oldCouples[i].character2.GetCharacterID() == characterID)
                {
                    return oldCouples[i].character2;
                }
            }

            for (int i = 0; i < temporaryCharacters.size; i++)
            {
                if (temporaryCharacters[i].GetCharacterID() == characterID)
                {
                    return temporaryCharacters[i];
                }
            }

            foreach (KeyValuePair<string, Character> kvp in placeOfInterestCharacters)
            {
                if (kvp.Value.GetCharacterID() == characterID)
                {
                    return kvp.Value;
                }
            }

            // The kitty is only checked when one exists, since it starts out null.
            if (kitty != null)
            {
                if (kitty.GetCharacterID() == characterID)
                {
                    return kitty;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns character stored in pending couples list
        /// </summary>
        /// <param name="characterID"></param>
        /// <returns></returns>
        public Character GetPendingCharacterByID(int characterID)
        {
            // Returns null when no pending couple contains the ID.
            for(int i = 0; i < pendingCouples.size; i++)
            {
                if(pendingCouples[i].character1.GetCharacterID() == characterID)
                {
                    return pendingCouples[i].character1;
                }

                if (pendingCouples[i].character2.GetCharacterID() == characterID)
                {
                    return pendingCouples[i].character2;
                }
            }
            return null;
        }

        public void RemovePendingCoupleByID(int characterID)
        {
            // Removes only the first pending couple that contains the character; no matching
            // couple leaves the list unchanged.
            for (int i = 0; i < pendingCouples.size; i++)
            {
                if (pendingCouples[i].character1.GetCharacterID() == characterID || pendingCouples[i].character2.GetCharacterID() == characterID)
                {
                    pendingCouples.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Counts residents of couples and place-of-interest characters only; the kitty, temporary
        /// characters and departed couples do not count as living in town.
        /// </summary>
        public bool DoesCharacterLiveInTown(int characterID)
        {
            for (int i = 0; i < couples.size; i++)
            {
                if (couples[i].character1.GetCharacterID() == characterID)
                {
                    return true;
                }

                if (couples[i].character2.GetCharacterID() == characterID)
                {
                    return true;
                }
            }

            foreach (KeyValuePair<string, Character> kvp in placeOfInterestCharacters)
            {
                if (kvp.Value.GetCharacterID() == characterID)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsCharacterInFirstCouple(Character character)
        {
            // Reads through GameWorld.GameState; true only while no couple has reached
            // happy-ever-after and the character is, by reference, one of the first couple in the
            // list.
            return GameWorld.GameState.stats.GetIntStatValue(StatStrings.totalHappyEverAfters) == 0 && GameWorld.GameState.couples.Count > 0 && (character == GameWorld.GameState.couples[0].character1 || character == GameWorld.GameState.couples[0].character2);
        }

        public BetterList<Character> GetFullListOfCharacters()
        {
            // Builds a new list each call, holding both characters of every resident couple in
            // order.
            BetterList<Character> allCharacters = new BetterList<Character>();
            for (int i = 0; i < couples.size; i++)
            {
                allCharacters.Add(couples[i].character1);
                allCharacters.Add(couples[i].character2);
            }

            return allCharacters;
        }

        public void AddTemporaryCharacter(Character character)
        {
            // Duplicates are ignored.
            if (!temporaryCharacters.Contains(character))
            {
                temporaryCharacters.Add(character);
            }
        }

        public void RemoveTemporaryCharacter(Character character)
        {
            temporaryCharacters.Remove(character);
        }
        #endregion Pending couple and character helpers

        /// <summary>
        /// Each call first prunes expired jobs, then adds the job unless it is already present.
        /// </summary>
        public void AddPotentialJob(Job job)
        {
            // Remove old jobs.
            for(int i = potentialJobs.size - 1; i >= 0; --i)
            {
                Job existingJob = potentialJobs[i];
                // Example: a job created 10 days ago with 7 active days gives 10 > 7 and is
                // expired; at 7 days or fewer it stays.
                if((gameTime.CurrentDateTime - existingJob.createdDate).TotalDays > existingJob.activeTimeInDays)
                {
                    bool doRemove = true;

                    // An expired job is kept while any job interview event refers to it by ID.
                    for(int j = 0; j < plannedEvents.Count; ++j)
                    {
                        if(plannedEvents[j].eventType == PlannedEventType.JobInterview)
                        {
                            // Interview events store the job ID in their data field.
                            int jobId = (int)plannedEvents[j].data;
                            if(jobId == potentialJobs[i].id)
                            {
                                doRemove = false;
                                break;
                            }
                        }
                    }

                    if(doRemove)
                    {
                        potentialJobs.RemoveAt(i);
                    }
                }
            }


            // The job passed in is added even if it is itself already expired.
            if (!potentialJobs.Contains(job))
            {
                potentialJobs.Add(job);
            }
        }

        /// <summary>
        /// Linear search; returns null when no job has the ID.
        /// </summary>
        public Job GetJobByID(int id)
        {
            for (int i = 0; i < potentialJobs.size; i++)
            {
                if (potentialJobs[i].id == id)
                {
                    return potentialJobs[i];
                }
            }
            return null;
        }

        public void AddRelatedCharacter(CharacterRelation relatedCharacter)
        {
            // Duplicates are ignored.
            if (!relatedCharacters.Contains(relatedCharacter))
            {
                relatedCharacters.Add(relatedCharacter);
            }
        }

        /// <summary>
        /// Returns the first relation with the character ID, or null if there is none.
        /// </summary>
        public CharacterRelation GetRelatedCharacterByID(int characterID)
        {
            for (int i = 0; i < relatedCharacters.size; i++)
            {
                if (relatedCharacters[i].GetCharacterID() == characterID)
                {
                    return relatedCharacters[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Coins go to the player and to this week's coinsEarned stat; the weekly mission stat is
        /// updated unless the caller opts out.
        /// </summary>
        public void AddCoins(int amount, bool updateWeeklyMissionStat = true)
        {
            player.AddCoins(amount);
            stats.UpdateStat(StatStrings.coinsEarned, amount, StatStrings.currentWeekGroupName);
            if(updateWeeklyMissionStat)
            {
                StatHelper.UpdateWeeklyMissionStat(this, StatStrings.coinsEarned, amount);
            }
        }

        /// <summary>
        /// Unsigned overload of AddCoins; the amount is cast to int for the stats.
        /// </summary>
        public void AddCoins(uint amount, bool updateWeeklyMissionStat = true)
        {
            player.AddCoins(amount);
            stats.UpdateStat(StatStrings.coinsEarned, (int)amount, StatStrings.currentWeekGroupName);
            if (updateWeeklyMissionStat)
            {
                StatHelper.UpdateWeeklyMissionStat(this, StatStrings.coinsEarned, (int)amount);
            }
        }

        /// <summary>
        /// Records a solved problem in weekly progress, town and weekly mission stats and the
        /// player's problem tracking, then sends the character a feedback message.
        /// </summary>
        public void ProblemSolved(Character character, CharacterProblem problem, DateTime dateTime)
        {
            // The character's current success level is stored with the solve.
            weeklyProgress.problemsSolved.Add(new WeeklyProgressCharacter(character.GetCharacterID(), character.Occupation.successLevel));

            StatHelper.UpdateTownStat(this, StatStrings.problemsSolved);
            StatHelper.UpdateWeeklyMissionStat(this, StatStrings.problemsSolved);
            // The spreadsheet key also depends on whether the character's gender number is 0.
            player.problemTracking.AddSolvedProblem(this, ProblemHelper.GetProblemSpreadsheetKey(problem.problemOpinion, character.genderNumber == 0));
            
            // Send result message.
            ProblemFeedbackMessage problemFeedbackMessage = new ProblemFeedbackMessage();
            problemFeedbackMessage.Create(character, dateTime, problem, true);
            // The feedback goes into the same thread that the character's other messages use.
            PrivateMessageThread questionnaireThread = privateMessageInbox.GetThreadForCharacter(character.GetCharacterID());
            privateMessageInbox.AddMessageToThread(questionnaireThread, problemFeedbackMessage);
        }

        /// <summary>
        /// Returns a random ID never handed out before; Random.Range with ints excludes its upper
        /// bound, so IDs run from 1 to int.MaxValue - 1 and are never 0.
        /// </summary>
        public int GenerateID()
        {
            int id = UnityEngine.Random.Range(1, int.MaxValue);

            // Draws again until the ID is unused in IDList.
            while (IDList.Contains(id))
            {
                id = UnityEngine.Random.Range(1, int.MaxValue);
            }

            // Recording the ID in the saved IDList keeps it unique across reloads as well.
            IDList.Add(id);
            return id;
        }


        /// <summary>
        /// Matches the character in either role and compares only the hour of the event's date, so
        /// the first event at that hour on any day is returned.
        /// </summary>
        public PlannedEvent GetPlannedEventForCharacter(int characterID, int hour)
        {
            for (int i = 0; i < plannedEvents.size; i += 1)
            {
                PlannedEvent existingEvent = plannedEvents[i];

                if (existingEvent.clientCharacterID == characterID || existingEvent.otherCharacterID == characterID)
                {
                    if (existingEvent.specificDate.Hour == hour)
                    {
                        return existingEvent;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches client, other character, hour and day of week, and returns the first such event
        /// or null.
        /// </summary>
        public PlannedEvent GetPlannedEventForPlannedActivity(PlannedActivity plannedActivity)
        {
            // Reads the events through GameWorld.GameState.
            for (int i = 0; i < GameWorld.GameState.plannedEvents.Count; i++)
            {
                PlannedEvent plEvent = GameWorld.GameState.plannedEvents[i];

                if (plEvent.clientCharacterID == plannedActivity.clientCharacterID
                    && plEvent.otherCharacterID == plannedActivity.otherCharacterID
                    && plEvent.specificDate.Hour == plannedActivity.hour
                    && plEvent.specificDate.DayOfWeek == plannedActivity.dayOfWeek)
                {
                    return plEvent;
                }
            }
            return null;
        }

        /// <summary>
        /// Only place-of-interest buildings get a character; other building types are ignored.
        /// </summary>
        public void CreatePlaceOfInterestCharacterForBuilding(Building building)
        {
            if (building.buildingType == BuildingType.PlaceOfInterest)
            {
                CreatePlaceOfInterestCharacterForBuilding(building.townKey);
            }
        }

        /// <summary>
        /// Creates at most one character per location key, skipping houses and the out-of-town key.
        /// The keys "officiant" and "salesman" get their own character types, and any other key
        /// gets a general place-of-interest character.
        /// </summary>
        public void CreatePlaceOfInterestCharacterForBuilding(string locationTownKey)
        {
            if(LocationHelper.IsLocationAHouse(locationTownKey))
            {
                return;
            }
            if(ToolBox.StringCompare(locationTownKey, LocationHelper.outOfTownLocationKey))
            {
                return;
            }

            // An existing entry is left as it is, so repeated calls create nothing new.
            if (!placeOfInterestCharacters.ContainsKey(locationTownKey))
            {
                CreateCharacters createCharacters = new CreateCharacters();
                Character placeOfInterestCharacter = null;
                if (ToolBox.StringCompare(locationTownKey, "officiant"))
                {
                    placeOfInterestCharacter = createCharacters.MakeOfficiantCharacter();
                }
                else if (ToolBox.StringCompare(locationTownKey, "salesman"))
                {
                    placeOfInterestCharacter = createCharacters.MakeSalesmanCharacter();
                }
                else
                {
                    placeOfInterestCharacter = createCharacters.MakePlaceOfInterestCharacter(locationTownKey);
                }

                // The character is stored under its key before it is written to the game database.
                placeOfInterestCharacters.Add(locationTownKey, placeOfInterestCharacter);

                // The database node ID returned for the character is kept on it.
                placeOfInterestCharacter.SetDatabaseID(AddCharacterToGameDatabase(placeOfInterestCharacter.GetCharacterID()));
            }
        }

        /// <summary>
        /// Returns the stored character, creating it on first use.
        /// </summary>
        public Character GetPlaceOfInterestCharacter(string locationKey)
        {
            if(placeOfInterestCharacters.ContainsKey(locationKey))
            {
                return placeOfInterestCharacters[locationKey];
            }

            // Creation is attempted for keys not yet stored, and the entry is then read back.
            CreatePlaceOfInterestCharacterForBuilding(locationKey);
            return placeOfInterestCharacters[locationKey];
        }

        /// <summary>
        /// Checks the place-of-interest characters by ID and stops at the first match.
        /// </summary>
        public bool IsPlaceOfInterestCharacter(int characterID)
        {
            bool foundCharacter = false;

            foreach (KeyValuePair<string, Character> kvp in placeOfInterestCharacters)
            {
                if (kvp.Value.GetCharacterID() == characterID)
                {
                    foundCharacter = true;
                    break;
                }
            }
            return foundCharacter;
        }

        /// <summary>
        /// Stores the picture under a random unused key from 1 to int.MaxValue - 1, writes that key
        /// into the picture's contentID and returns it.
        /// </summary>
        public int AddDatabasePictureContent(TimelinePicture picture)
        {
            int key = UnityEngine.Random.Range(1, int.MaxValue);

            // Draws again until the key is free in the dictionary.
            while (databasePictureContentDict.ContainsKey(key))
            {
                key = UnityEngine.Random.Range(1, int.MaxValue);
            }

            picture.contentID = key;
            databasePictureContentDict.Add(key, picture);
            return key;
        }

        /// <summary>
        /// Returns null for an unknown content ID.
        /// </summary>
        public TimelinePicture GetDatabasePictureContent(int contentID)
        {
            if (databasePictureContentDict.ContainsKey(contentID))
            {
                return databasePictureContentDict[contentID];
            }
            return null;
        }
    }
