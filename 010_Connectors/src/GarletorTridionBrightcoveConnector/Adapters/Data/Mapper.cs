/*
 * Turns Brightcove content-service models (players, folders, videos, playlists) into connector
 * entities. Each public method builds an EntityIdentity from the model's id, copies NamespaceId
 * and LocaleId from the caller's identity, and pairs it with a parent folder identity: "Players"
 * for players, Constants.MediaId for folders, the video's own folder or Media for videos, and
 * Constants.PlaylistId for playlists. Every entity gets an "Icon" BinaryReference with a fixed
 * file name, and a video's icon depends on its Complete flag and State. The class holds no state,
 * so its methods can be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using Garletor.Connectors.BrightcoveContentService.Models;
using Garletor.Connectors.Tridion.BrightcoveConnector.Configuration;
using Garletor.Connectors.Tridion.BrightcoveConnector.Entities;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;
using Constants = Garletor.Connectors.Tridion.BrightcoveConnector.Helpers.Constants;
using Helper = Garletor.Connectors.Tridion.BrightcoveConnector.Helpers.Helper;
using MimeTypes = Garletor.Connectors.Core.Content.MimeTypes;


namespace Garletor.Connectors.Tridion.BrightcoveConnector.Data
{
    public static class Mapper
    {
        public static BrightcovePlayer MapBrightcovePlayer(Player player, IEntityIdentity identity, IBrightcoveConfiguration config)
        {
            // A player identity is given no StructureType, unlike the folder identities built
            // here; its Type string "BrightcovePlayer" marks it as a player.
            var playerIdentity = new EntityIdentity(player.Id)
            {
                NamespaceId = identity.NamespaceId,
                LocaleId = identity.LocaleId,
                Type = "BrightcovePlayer"
            };

            // The parent is the literal "Players", the same text as Constants.PlayerId, so every
            // player lands in one fixed folder.
            IEntityIdentity folderIdentity = new EntityIdentity("Players", StructureType.Folder)
            {
                NamespaceId = identity.NamespaceId,
                LocaleId = identity.LocaleId,
                Type = "BrightcoveFolder"
            };

            // EmbedCount is stored as text, and AccountId comes from the configuration, not from
            // the player model.
            var entity = new BrightcovePlayer(playerIdentity, folderIdentity)
            {
                Title = player.Name,
                Name = player.Name,
                Description = player.Description,
                CreatedAt = player.CreatedAt,
                Url = player.Url,
                EmbedCount = player.EmbedCount.ToString(),
                Icon = new BinaryReference
                {
                    Id = "player.png",
                    NamespaceId = identity.NamespaceId,
                    Type = "Icon"
                },
                PlayerId = player.Id,
                AccountId = config.AccountId,
            };

            return entity;
        }

        /// <summary>
        /// Needs no configuration, because a folder carries only a title and an icon.
        /// </summary>
        public static BrightcoveFolder MapBrightcoveFolder(Folder folder, IEntityIdentity identity)
        {
            var folderIdentity = new EntityIdentity(folder.Id, StructureType.Folder)
            {
                NamespaceId = identity.NamespaceId,
                LocaleId = identity.LocaleId,
                Type = "BrightcoveFolder"
            };

            // Every folder is parented to Media whatever its own id, so the folder tree is only
            // one level deep below Media.
            IEntityIdentity parentIdentity = new EntityIdentity(Constants.MediaId, StructureType.Folder)
            {
                NamespaceId = identity.NamespaceId,
                LocaleId = identity.LocaleId,
                Type = "BrightcoveFolder"
            };

            // The icon's namespace is read from folderIdentity, which already holds
            // identity.NamespaceId, so the result is the same as for the other entities.
            var entity = new BrightcoveFolder(folderIdentity, parentIdentity)
            {
                Title = folder.Name,
                Icon = new BinaryReference
                        {
                            NamespaceId = folderIdentity.NamespaceId,
                            Id = "media.png",
                            Type = "Icon"
                        }
            };

            return entity;
        }

        public static BrightcoveVideo MapBrightcoveVideo(Video video, IEntityIdentity identity, IBrightcoveConfiguration config)
        {
            // The video id serves both as the identity key and, further down, as the thumbnail
            // reference Id.
            var videoIdentity = new EntityIdentity(video.Id)
            {
                NamespaceId = identity.NamespaceId,
                LocaleId = identity.LocaleId,
                Type = "BrightcoveVideo"
            };

            IEntityIdentity parentIdentity;

            // A null, empty or whitespace-only FolderId counts as no folder. For example, FolderId
            // "  " gives the parent "Media", while FolderId "abc" gives the parent "abc".
            if (!string.IsNullOrWhiteSpace(video.FolderId))
            {
                parentIdentity = new EntityIdentity(video.FolderId, StructureType.Folder)
                {
                    NamespaceId = identity.NamespaceId,
                    LocaleId = identity.LocaleId,
                    Type = "BrightcoveFolder"
                };
            }
            else
            {
                parentIdentity = new EntityIdentity(Constants.MediaId, StructureType.Folder)
                {
                    NamespaceId = identity.NamespaceId,
                    LocaleId = identity.LocaleId,
                    Type = "BrightcoveFolder"
                };
            }

            // AccountId comes from the configuration. PublishedAt and UpdatedAt are written with
            // the "o" round-trip ISO 8601 format, and CreatedAt is copied as it is. Link is
            // converted only when the model has one and stays null otherwise. The thumbnail
            // reference is built only when a thumbnail exists. Its Type is the string that
            // Helper.EncodeBinaryReference returns for entity type "Thumbnail" and the MIME type
            // found from the thumbnail's Src.
            var entity = new BrightcoveVideo(videoIdentity, parentIdentity)
            {
                Title = video.Name,
                Name = video.Name,
                VideoId = video.Id,
                AccountId = config.AccountId,
                ClipSourceId = video.ClipSourceVideoId,
                Complete = video.Complete,
                CreatedAt = video.CreatedAt,
                CreatedByUser = new UserInfo
                {
                    Type = video.CreatedBy.Type,
                    Id = video.CreatedBy.Id,
                    Email = video.CreatedBy.Email
                },
                DeliveryType = video.DeliveryType,
                Description = video.Description,
                DigitalMasterId = video.DigitalMasterId,
                Economics = video.Economics,
                FolderId = video.FolderId,
                Geo = video.Geo,
                Link = video.Link != null ? new Entities.Link { Text = video.Link.Text, Url = video.Link.URL } : null,
                Images = GetImageFields(video),
                LongDescription = video.LongDescription,
                Projection = video.Projection,
                PublishedAt = video.PublishedAt.ToString("o"),
                ReferenceId = video.ReferenceId,
                Schedule = video.Schedule,
                Tags = video.Tags,
                UpdatedAt = video.UpdatedAt.ToString("o"),
                State = video.State,
                UpdatedBy = new UserInfo
                {
                    Type = video.UpdatedBy.Type,
                    Id = video.UpdatedBy.Id,
                    Email = video.UpdatedBy.Email
                },
                PlaybackRightsId = video.PlaybackRightsId,
                Thumbnail = video.Images.Thumbnail != null ? new BinaryReference
                {
                    NamespaceId = identity.NamespaceId,
                    Id = video.Id,
                    Type = Helper.EncodeBinaryReference(
                        new BinaryReferenceInfo { EntityType = "Thumbnail", ContentType = MimeTypes.GetMimeType(video.Images.Thumbnail.Src) })
                }
                    : null
            };
            // HasDigitalMaster and Duration are nullable on the model. They are copied only when
            // they have a value; otherwise the entity keeps its default.
            if (video.HasDigitalMaster.HasValue)
            {
                entity.HasDigitalMaster = video.HasDigitalMaster.Value;
            }
            if (video.Duration.HasValue)
            {
                entity.Duration = video.Duration.Value;
            }
            // This must run after the initializer, because the icon is chosen from the entity's
            // Complete and State values, not from the model's.
            entity.Icon = GetVideoIconBinaryReference(entity);

            return entity;
        }

        public static BrightcovePlaylist MapBrightcovePlaylist(Playlist playlist, IEntityIdentity identity)
        {
            // Unlike players and videos, a playlist's AccountId is taken from the playlist model
            // itself, so this method takes no configuration.
            var playlistIdentity = new EntityIdentity(playlist.Id)
            {
                NamespaceId = identity.NamespaceId,
                LocaleId = identity.LocaleId,
                Type = "BrightcovePlaylist"
            };

            // All playlists sit under the one fixed "Playlists" folder, whatever the playlist's
            // type.
            IEntityIdentity folderIdentity = new EntityIdentity(Constants.PlaylistId, StructureType.Folder)
            {
                NamespaceId = identity.NamespaceId,
                LocaleId = identity.LocaleId,
                Type = "BrightcoveFolder"
            };

            var entity = new BrightcovePlaylist(playlistIdentity, folderIdentity)
            {
                Title = playlist.Name,
                PlaylistId = playlist.Id,
                AccountId = playlist.AccountId,
                CreatedAt = playlist.CreatedAt,
                UpdatedAt = playlist.UpdatedAt,
                Description = playlist.Description,
                Favorite = playlist.Favorite,
                Name = playlist.Name,
                ReferenceId = playlist.ReferenceId,
                Type = playlist.Type,
                VideoIds = playlist.VideoIds,
                State = playlist.State,
                Icon = new BinaryReference
                {
                    NamespaceId = playlistIdentity.NamespaceId,
                    Id = "playlist.png",
                    Type = "Icon"
                }
            };

            return entity;
        }

        /// <summary>
        /// Chooses a video's icon from its Complete flag and its State. A complete video whose
        /// State is "active" in any letter case, such as "ACTIVE", gets video-active.png. A
        /// complete video in any other state, "inactive" or not, gets video-inactive.png. An
        /// incomplete video gets video-other.png whatever its state.
        /// </summary>
        private static BinaryReference GetVideoIconBinaryReference(BrightcoveVideo video)
        {
            if (video.Complete)
            {
                // ToLowerInvariant makes the check independent of culture and letter case.
                return video.State.ToLowerInvariant().Equals("active") ? new BinaryReference
                {
                    Id = "video-active.png",
                    NamespaceId = video.Identity.NamespaceId,
                    Type = "Icon"
                } :
                     // if not active, then it is inactive
                     (video.State.ToLowerInvariant().Equals("inactive") ? new BinaryReference()
                    {
                        Id = "video-inactive.png",
                        NamespaceId = video.Identity.NamespaceId,
                        Type = "Icon"
                    } : new BinaryReference()
                    {
                        Id = "video-inactive.png",
                        NamespaceId = video.Identity.NamespaceId,
                        Type = "Icon"
                    });
            }

            // not complete video icon representation
            return new BinaryReference
            {
                Id = "video-other.png",
                NamespaceId = video.Identity.NamespaceId,
                Type = "Icon"
            };
        }

        /// <summary>
        /// Builds one ImageField for each image kind present on the video, in the order Thumbnail,
        /// Poster, Portrait, Square, Wide, UltraWide. Type holds the ImageType name, for example
        /// "Poster". Src, Width and Height come from the first entry in that kind's Sources, so a
        /// kind with no sources still adds a field, with those three values null.
        /// </summary>
        private static List<ImageField> GetImageFields(Video video)
        {
            var images = new List<ImageField>();
            // Kinds that are null are skipped, so the list length equals the number of kinds
            // present, from zero to six.
            if (video.Images.Thumbnail != null)
            {
                images.Add(new ImageField
                {
                    Type = ImageType.Thumbnail.ToString(),
                    Src = video.Images.Thumbnail.Sources.FirstOrDefault()?.Src,
                    Width = video.Images.Thumbnail.Sources.FirstOrDefault()?.Width,
                    Height = video.Images.Thumbnail.Sources.FirstOrDefault()?.Height
                });
            }

            if (video.Images.Poster != null)
            {
                images.Add(new ImageField
                {
                    Type = ImageType.Poster.ToString(),
                    Src = video.Images.Poster.Sources.FirstOrDefault()?.Src,
                    Width = video.Images.Poster.Sources.FirstOrDefault()?.Width,
                    Height = video.Images.Poster.Sources.FirstOrDefault()?.Height
                });
            }

            if (video.Images.Portrait != null)
            {
                images.Add(new ImageField
                {
                    Type = ImageType.Portrait.ToString(),
                    Src = video.Images.Portrait.Sources.FirstOrDefault()?.Src,
                    Width = video.Images.Portrait.Sources.FirstOrDefault()?.Width,
                    Height = video.Images.Portrait.Sources.FirstOrDefault()?.Height
                });
            }

            if (video.Images.Square != null)
            {
                images.Add(new ImageField
                {
                    Type = ImageType.Square.ToString(),
                    Src = video.Images.Square.Sources.FirstOrDefault()?.Src,
                    Width = video.Images.Square.Sources.FirstOrDefault()?.Width,
                    Height = video.Images.Square.Sources.FirstOrDefault()?.Height
                });
            }

            if (video.Images.Wide != null)
            {
                images.Add(new ImageField
                {
                    Type = ImageType.Wide.ToString(),
                    Src = video.Images.Wide.Sources.FirstOrDefault()?.Src,
                    Width = video.Images.Wide.Sources.FirstOrDefault()?.Width,
                    Height = video.Images.Wide.Sources.FirstOrDefault()?.Height
                });
            }

            if (video.Images.UltraWide != null)
            {
                images.Add(new ImageField
                {
                    Type = ImageType.UltraWide.ToString(),
                    Src = video.Images.UltraWide.Sources.FirstOrDefault()?.Src,
                    Width = video.Images.UltraWide.Sources.FirstOrDefault()?.Width,
                    Height = video.Images.UltraWide.Sources.FirstOrDefault()?.Height
                });
            }

            // A video with no images yields an empty list, never null.
            return images;
        }
    }
}
