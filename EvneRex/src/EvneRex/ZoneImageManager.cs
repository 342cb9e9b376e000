/*
 * Stores, looks up and removes ZoneImage records in the Realm that RealmManager returns when the
 * manager is created. Realm instances are tied to the thread that opened them, so a manager works
 * only on that thread.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Veltelio;

namespace EvneRex
{
    public class ZoneImageManager
    {
        Realms.Realm _realm;

        public ZoneImageManager()
        {
            _realm = RealmManager.GetRealm();
        }

        /// <summary>
        /// Returns null when no record has the id.
        /// </summary>
        public ZoneImage GetById(string id)
        {
            return _realm.All<ZoneImage>().Where(x => x.Id == id).FirstOrDefault();
        }

        public bool Exists(string id)
        {
            return _realm.All<ZoneImage>().Where(x => x.Id == id).Any();
        }

        /// <summary>
        /// Stores the image under the zone id as text. The true flag makes Realm replace an
        /// existing record with the same id. An exception from the write is caught here and not
        /// passed on.
        /// </summary>
        public void Add(Zone zone, byte[] image)
        {
            try
            {
                _realm.Write(() =>
                {
                    _realm.Add<ZoneImage>(new ZoneImage()
                    {
                        Id = zone.Id.ToString(),
                        Image = image
                    }, true);
                });
            }
            catch (Exception e)
            {

            }
        }

        public void Add(string id, byte[] image)
        {
            try
            {
                _realm.Write(() =>
                {
                    _realm.Add<ZoneImage>(new ZoneImage()
                    {
                        Id = id,
                        Image = image
                    }, true);
                });
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// The lookup and the removal share one write transaction; an unknown id changes nothing.
        /// </summary>
        public void Delete(string id)
        {
            _realm.Write(() =>
            {
                var scene = _realm.All<ZoneImage>().Where(x => x.Id == id).FirstOrDefault();
                if (scene != null)
                    _realm.Remove(scene);
            });
        }

        public void DeleteAll()
        {
            _realm.Write(() =>
            {
                var scenes = _realm.All<ZoneImage>();
                _realm.RemoveRange(scenes);
            });
        }
    }
}
