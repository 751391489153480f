/*
 * Spatial index that splits the tile map into square sectors of SECTOR_TILE_SIZE tiles so that
 * collision queries only test zones sharing a sector. Two grids are kept: map zones, filled once
 * from the current level, and interactive-object zones, which are updatable and re-placed by
 * UpdateInteractiveZones. A query collects candidate zones from the sectors under the given zone's
 * occupied tiles, optionally across a range of offsets, then keeps those that pass
 * Zones.IsZonesOccupiedTilesCollide. The Init methods size their grid from TileLayerComponent, so
 * they must run after the tile layer is loaded.
 */
using System;
using System.Collections.Generic;
using game.component;
using game.interactive;
using game.level;
using game.logger;
using game.pool;
using game.util;
using game.zone;

namespace game.manager
{
    public class SectorsManager
    {
        internal static readonly Logger Logger = LogManager.GetLogger(typeof(SectorsManager));
        
        /// <summary>
        /// Sectors are 2x2 tiles.
        /// </summary>
        internal static int SECTOR_TILE_SIZE = 2;
        private static readonly Lazy<SectorsManager> Lazy = new Lazy<SectorsManager>(() => new SectorsManager());

        public static SectorsManager Instance => Lazy.Value;

        private readonly Sectors _mapSectors = new Sectors();
        private readonly Sectors _interactiveSectors = new Sectors() { Updatable = true };

        /// <summary>
        /// The second builder delegate clears a list so that a reused one starts empty.
        /// </summary>
        protected internal readonly PoolA<ListArrayPoints> PoolPointList = PoolManager.Instance.GetPoolA("SectorManager_ListArrayPoints",
            new PoolObjectBuilderImpl<ListArrayPoints>(
                () => new ListArrayPoints("SectorManager_tmp_list"),
                list =>
                {
                    list.Clear();
                    return list;
                }));

        private readonly PoolA<List<Zones>> _poolZonesList = PoolManager.Instance.GetPoolA("SectorManager_ListZones",
            new PoolObjectBuilderImpl<List<Zones>>(() => new List<Zones>(),
                list =>
                {
                    list.Clear();
                    return list;
                }));

        public void ResetSectors()
        {
            _mapSectors.Reset();
            _interactiveSectors.Reset();
        }

        private void InitSectors(Sectors sectors)
        {
            // The extra sector covers a partial one at the edge: a width of 11 tiles gives 1 + 5 =
            // 6 sectors, reaching tile index 11.
            int sectorsHeight = 1 + (TileLayerComponent.Instance.Height / SECTOR_TILE_SIZE);
            int sectorsWidth = 1 + (TileLayerComponent.Instance.Width / SECTOR_TILE_SIZE);
            sectors.Init(sectorsWidth, sectorsHeight);
        }

        private void FillSectors(Sectors sectors, Zones zones)
        {
            sectors.AddZones(zones);
        }
        
        private void UpdateZonesSectors(Sectors sectors, Zones zones)
        {
            sectors.UpdateZones(zones);
        }

        private void GetCollidingZonesforZones(Sectors sectors, Zones zones, int offsetTileX, int offsetTileY, bool rangeTest, List<Zones> listToFill)
        {
            int id;
            List<Zones> tempList = _poolZonesList.Get(out id);
            // With a zero offset a range test would sample only that single offset, so it is
            // turned off.
            if (offsetTileX == 0 && offsetTileY == 0)
            {
                rangeTest = false;
            } 
            if(rangeTest)
            {
                // The sampled range runs from 0 to the offset inclusive on each axis: offset (-2,
                // 1) samples x from -2 to 0 and y from 0 to 1, six offsets whose candidates are
                // merged into one list.
                int offsetStartX = offsetTileX >= 0 ? 0 : offsetTileX;
                int offsetEndX = offsetTileX >= 0 ? offsetTileX : 0;
                int offsetStartY = offsetTileY >= 0 ? 0 : offsetTileY;
                int offsetEndY = offsetTileY >= 0 ? offsetTileY : 0;
                for(int x=offsetStartX; x <= offsetEndX; x++) {
                    for (int y = offsetStartY; y <= offsetEndY; y++) {
                        GetCollidingZonesforZones(sectors, zones, x, y, tempList);
                    }
                }
            }
            else
            {
                GetCollidingZonesforZones(sectors, zones, offsetTileX, offsetTileY, tempList);
            }
            for (int i = 0; i < tempList.Count; i++)
            {
                Zones otherZones = tempList[i];
                // Candidates are filtered by the exact occupied-tile test using the original
                // offset and range flag; a zone whose parent actor is disabled matches nothing.
                if (zones != otherZones && (zones.ParentActor == null || zones.ParentActor.Enabled) && Zones.IsZonesOccupiedTilesCollide(zones, offsetTileX, offsetTileY, otherZones, 0, 0, rangeTest))
                {
                    listToFill.Add(otherZones);
                }
            }
            // The pooled list is handed back so the next query can reuse it.
            _poolZonesList.GiveBack(tempList, id);
        }
        
        private void GetCollidingZonesforZones(Sectors sectors, Zones zones, int offsetTileX, int offsetTileY, List<Zones> listToFill)
        {
            for (int i = 0; i < zones.OccupiedTilesCoordinates.Count; i++)
            {
                zones.OccupiedTilesCoordinates.Get(i, out int tileX, out int tileY);
                // Integer division maps tiles to sectors: tile 5 gives sector 2; C# division
                // truncates toward zero, so tile -1 also gives sector 0.
                int sectorY = (tileY + offsetTileY) / SECTOR_TILE_SIZE;
                int sectorX = (tileX + offsetTileX) / SECTOR_TILE_SIZE;
                List<Zones> sectorZonesList = sectors.GetZones(sectorX, sectorY);
                for (int index = 0; index < sectorZonesList.Count; index++)
                {
                    Zones sectorZones = sectorZonesList[index];
                    // The Contains check keeps each candidate once even when several tiles share a
                    // sector.
                    if (zones != sectorZones && (zones.ParentActor == null || zones.ParentActor.Enabled) && !listToFill.Contains(sectorZones))
                    {
                        listToFill.Add(sectorZones);
                    }
                }
            }
        }

        public void InitMapSectors()
        {
            InitSectors(_mapSectors);
            
            // With no current map, the grid is sized but left empty.
            if (LevelComponent.Instance.CurrentMap != null)
            {
                List<Zones> listZones = LevelComponent.Instance.CurrentMap.Zones;
                Logger.Debug("{0} zones to add to sectors", listZones.Count);
                foreach (Zones zones in listZones)
                {
                    FillSectors(_mapSectors, zones);
                }
            }
        }

        public void GetCollidingMapZonesForZones(Zones zones, int offsetTileX, int offsetTileY, bool rangeTest, List<Zones> listToFill)
        {
            GetCollidingZonesforZones(_mapSectors, zones, offsetTileX, offsetTileY, rangeTest, listToFill);
        }

        public void InitInteractiveSectors()
        {
            InitSectors(_interactiveSectors);
            // The init pass adds every interactive, enabled or not.
            UpdateInteractiveZones(true);
        }

        public void UpdateInteractiveZones(bool init = false)
        {
            List<InteractiveObject> listInteractive = InteractivesComponent.Instance.InteractiveObjects;
            if (init)
            {
                //create sector list
                for (int index = 0; index < listInteractive.Count; index++)
                {
                    AddInteractive(listInteractive[index]);
                }
            }
            else
            {
                for (int index = 0; index < listInteractive.Count; index++)
                {
                    InteractiveObject interactive = listInteractive[index];
                    // Only enabled interactives are re-placed; disabled ones keep their last
                    // sector placement.
                    if (interactive.Enabled)
                    {
                        UpdateZonesSectors(_interactiveSectors, interactive.Actor.Zones);
                    }
                }
            }
        }

        public void AddInteractive(InteractiveObject interactive)
        {
            // Objects without an actor or zones are only logged and not indexed.
            if (_interactiveSectors != null && interactive != null && interactive.Actor != null && interactive.Actor.Zones != null)
            {
                _interactiveSectors.AddZones(interactive.Actor.Zones);
            }
            else
            {
                Logger.Warn("trying to add a wrong interactive");
            }
        }
        
        public void RemoveInteractive(InteractiveObject interactive)
        {
            if (interactive != null && interactive.Actor != null && interactive.Actor.Zones != null)
            {
                _interactiveSectors.RemoveZones(interactive.Actor.Zones);
            }
            else
            {
                Logger.Warn("trying to remove a wrong interactive");
            }
        }
        
        public void GetCollidingInteractiveZonesForZones(Zones zones, int offsetTileX, int offsetTileY, bool rangeTest, List<Zones> listToFill)
        {
            GetCollidingZonesforZones(_interactiveSectors, zones, offsetTileX, offsetTileY, rangeTest, listToFill);
        }
    }
}
