#!/usr/bin/env python3
"""Remakes the placeholder content in 002_Curling09/Content with the tools in ../shared/tools/content
(relative to the repository root): flat-colour PNG textures, SpriteFonts (font.sh), silent sounds and
songs, the effects from the GLSL specs in Effects/, and the plain models.

    python3 002_Curling09/ContentSource/make-content.py [textures] [fonts] [audio] [effects] [models]

With no argument every kind is made. Fonts need the .NET SDK and apt-get (font.sh installs the rest).
"""
import os
import struct
import subprocess
import sys
import zlib

HERE = os.path.dirname(os.path.abspath(__file__))
CONTENT = os.path.join(HERE, '..', 'Content')
TOOLS = os.path.join(HERE, '..', '..', '..', 'shared', 'tools', 'content')
sys.path.insert(0, TOOLS)
import xnb  # noqa: E402

WHITE = (255, 255, 255, 255)

# Asset name: (width, height, RGBA). Sprite sheets hold their frames in one row.
TEXTURES = {
    'blank': (128, 128, WHITE),                          # tinted into rectangles; the power meter cuts 65x112
    'button-A': (32, 32, (60, 170, 60, 255)),
    'button-B': (32, 32, (200, 50, 50, 255)),
    'button-X': (32, 32, (50, 90, 200, 255)),
    'button-Y': (32, 32, (220, 190, 40, 255)),
    'button-start': (32, 32, (200, 200, 200, 255)),
    'button-back': (32, 32, (200, 200, 200, 255)),
    'button-dpad-left': (32, 32, (160, 160, 160, 255)),
    'button-dpad-right': (32, 32, (160, 160, 160, 255)),
    'corner-10x10': (10, 10, WHITE),
    'corner-15x15': (15, 15, WHITE),
    'spinner': (64, 64, WHITE),
    'controls': (640, 360, (90, 90, 110, 255)),
    'controls-left': (640, 360, (90, 90, 110, 255)),
    'medals': (20 * 64, 68, (230, 190, 60, 255)),       # 20 frames of 64x68, one per MatchEventType
    'unlocked-awards': (12 * 64, 68, (230, 190, 60, 255)),  # 64x68 frames by award ID, 0 to 11
    'locked-awards': (12 * 64, 68, (120, 120, 120, 255)),
    'Effects/Clouds/permutations': (256, 256, (128, 128, 128, 255)),
    'HUD/input-sweeping': (216, 22, (40, 40, 48, 200)),
    'HUD/input-sweeping-bar': (200, 16, WHITE),         # drawn 8 right and 3 down inside the background
    'HUD/local-input': (339, 112, (40, 40, 48, 200)),   # sources up to x=339, inner meter (6,6,53,100)
    'HUD/local-input-overlay': (339, 112, (255, 255, 255, 96)),
    'HUD/map-background': (176, 300, (225, 235, 245, 255)),
    'HUD/map-broom': (12, 24, WHITE),
    'HUD/map-editcursor': (12, 24, WHITE),
    'HUD/map-icons': (5 * 22, 22, WHITE),               # 5 frames of 22x22: team colours 0-3, lock 4
    'HUD/map-icons-assisted': (5 * 22, 22, WHITE),
    'HUD/map-stone': (12, 12, WHITE),
    'HUD/map-stone-shot': (20, 20, WHITE),
    'HUD/map-target': (48, 48, WHITE),
    'HUD/practice-target': (64, 64, (255, 255, 255, 160)),
    'HUD/preview-background': (176, 300, (225, 235, 245, 255)),
    'HUD/preview-stone': (12, 12, WHITE),
    'HUD/profile-spinner': (32, 32, WHITE),
    'HUD/score-current': (16, 16, WHITE),
    'HUD/score-icons': (4 * 43, 43, WHITE),             # 4 frames of 43x43, one per team colour
    'HUD/score-icons-assisted': (4 * 43, 43, WHITE),
    'HUD/score-shots': (24, 12, WHITE),                 # full and half marker side by side
    'HUD/song-icon': (24, 24, WHITE),
    'HUD/target-target': (64, 64, (255, 255, 255, 160)),
    'Intro/logo': (512, 256, (200, 200, 220, 255)),
    'Main/halo': (256, 256, WHITE),
    'Main/rays-large': (512, 512, WHITE),
    'Main/rays-small': (512, 512, WHITE),
    'Main/snow': (1280, 720, WHITE),
    'Main/title': (512, 160, (40, 80, 160, 255)),
    'Main/title-trial': (512, 160, (40, 80, 160, 255)),
    'Main/trees': (1280, 200, (30, 70, 50, 255)),
    'Models/Broom/broom-shadow': (16, 128, (0, 0, 0, 96)),
    'Models/Ice/base': (64, 64, (235, 242, 250, 255)),
    'Models/Ice/center-lines': (64, 64, (60, 80, 160, 40)),
    'Models/Ice/dadooGames': (128, 32, (80, 80, 80, 60)),
    'Models/Ice/far-foot': (64, 64, (60, 80, 160, 24)),
    'Models/Ice/far-lines': (64, 64, (60, 80, 160, 40)),
    'Models/Ice/near-foot': (64, 64, (60, 80, 160, 24)),
    'Models/Ice/near-lines': (64, 64, (60, 80, 160, 40)),
    'Models/Ice/normal': (64, 64, (128, 128, 255, 255)),
    'Models/Ice/overlay': (64, 64, (255, 255, 255, 0)),
    'Models/Ice/rings-blue-red': (128, 128, (60, 80, 200, 110)),
    'Models/Ice/rings-red-blue': (128, 128, (200, 60, 60, 110)),
    'Models/Stone/stone-circle': (64, 64, (255, 255, 255, 200)),
    'Models/Stone/stone-outline-circle': (64, 64, (255, 255, 255, 200)),
    'Models/Stone/stone-outline-square': (64, 64, (255, 255, 255, 200)),
    'Models/Stone/stone-outline-star': (64, 64, (255, 255, 255, 200)),
    'Models/Stone/stone-outline-triangle': (64, 64, (255, 255, 255, 200)),
    'Models/Stone/stone-shadow': (64, 64, (0, 0, 0, 96)),
    'Models/Stone/stone-square': (64, 64, (255, 255, 255, 200)),
    'Models/Stone/stone-star': (64, 64, (255, 255, 255, 200)),
    'Models/Stone/stone-triangle': (64, 64, (255, 255, 255, 200)),
    'Results/end-indicator': (16, 16, WHITE),
    'Results/halo': (256, 256, WHITE),
    'Results/rays-large': (512, 512, WHITE),
    'Results/rays-small': (512, 512, WHITE),
    'Results/trees': (1280, 200, (30, 70, 50, 255)),
    'Tutorial/change-camera': (512, 288, (70, 90, 130, 255)),
    'Tutorial/first-shot': (512, 288, (70, 90, 130, 255)),
    'Tutorial/spin': (512, 288, (70, 90, 130, 255)),
}
TEXTURES.update({'Tutorial/slide%d' % i: (512, 288, (70, 90, 130, 255)) for i in range(1, 10)})

# SpriteFonts (DejaVu Sans, points): menus and headings larger, HUD and log smaller.
FONTS = {
    'Fonts/default': 16, 'Fonts/font2': 14, 'Fonts/framerate': 10, 'Fonts/heading': 24,
    'Fonts/information': 14, 'Fonts/larger': 18, 'Fonts/legal': 10, 'Fonts/menu-item': 24,
    'Fonts/team-name': 20, 'HUD/log-font': 12, 'HUD/map-count-font': 12, 'HUD/profile-font': 14,
    'HUD/score-end-font': 12, 'HUD/score-font': 16, 'HUD/song-font': 12,
}

# Silent sound effects (milliseconds) and songs.
SOUNDS = {
    'Intro/dadoo': 1000, 'Sounds/award': 500, 'Sounds/award-progress': 200, 'Sounds/joined': 300,
    'Sounds/medal': 500, 'Sounds/Menu/activate': 100, 'Sounds/Menu/activate-fail': 100,
    'Sounds/Menu/navigate': 100, 'Sounds/Menu/option': 100, 'Sounds/stone-hard': 200,
    'Sounds/stone-soft': 200, 'Sounds/sweep1': 300, 'Sounds/sweep2': 300, 'Sounds/timer-tick': 100,
}
SONGS = ['Sounds/Music/intro', 'Sounds/Music/song1', 'Sounds/Music/song2', 'Sounds/Music/song3',
         'Sounds/Music/song4']

# Effect asset: spec in Effects/.
EFFECTS = {
    'Effects/Blur/Gaussian': 'Gaussian.json', 'Models/Ice/IceSurface': 'IceSurface.json',
    'Particles/Trail': 'Trail.json', 'Effects/Clouds/noise': 'noise.json',
    'Effects/Depth/Depth': 'Depth.json', 'Effects/Bloom/BloomExtract': 'BloomExtract.json',
    'Effects/Bloom/BloomCombine': 'BloomCombine.json',
}

# The stone: StonePhysics.RADIUS 2.4 units; 0.114 m tall (Conversions: 0.0597 m a unit).
STONE_RADIUS = 2.4
STONE_HEIGHT = 1.9


def path(asset, ext):
    p = os.path.join(CONTENT, asset + ext)
    os.makedirs(os.path.dirname(p), exist_ok=True)
    return p


def write(asset, ext, data):
    with open(path(asset, ext), 'wb') as f:
        f.write(data)


def png(pixels):
    """PNG (8-bit RGBA, straight alpha) of a list of rows of (r, g, b, a)."""
    def chunk(kind, data):
        return struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    raw = b''.join(b'\0' + b''.join(bytes(p) for p in row) for row in pixels)
    head = struct.pack('>IIBBBBB', len(pixels[0]), len(pixels), 8, 6, 0, 0, 0)
    return b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', head) + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b'')


def cover_template():
    """CoverMap template, 9 cells wide (a stone is 4.8 units, 9 cells of 0.5333): rows 0-8 the stone's
    disc, blue 255 (all shots) around the centre (4, 4) in blue 0; then the cells behind the stone
    (larger Y, away from the thrower): 9 rows of blue 0xC0 (raise and takeouts), 18 of 0x80 (controlled
    takeout and takeout), 27 of 0x40 (takeout only), reaching past the 26.4-unit cover spacing. Draws
    are never sheltered, so they can curl in behind a guard."""
    behind = [0xC0] * 9 + [0x80] * 18 + [0x40] * 27
    rows = []
    for y in range(9 + len(behind)):
        row = []
        for x in range(9):
            if y >= 9:
                row.append((0, 0, behind[y - 9], 255))
            elif (x - 4) ** 2 + (y - 4) ** 2 <= 20.25:
                row.append((0, 0, 0 if (x, y) == (4, 4) else 255, 255))
            else:
                row.append((0, 0, 0, 0))
        rows.append(row)
    return rows


def textures():
    for asset, (w, h, rgba) in TEXTURES.items():
        write(asset, '.png', png([[rgba] * w] * h))
    write('AI/coverTemplate', '.png', png(cover_template()))


def fonts():
    for asset, size in FONTS.items():
        subprocess.run([os.path.join(TOOLS, 'font.sh'), os.path.basename(asset), str(size),
                        os.path.dirname(path(asset, '.xnb'))], check=True)


def audio():
    for asset, ms in SOUNDS.items():
        x = xnb.Xnb()
        write(asset, '.xnb', x.build(xnb.sound(x, ms)))
    for asset in SONGS:
        xnb.main(['song', path(asset, '.xnb')])


def effects():
    for asset, spec in EFFECTS.items():
        x = xnb.Xnb()
        write(asset, '.xnb', x.build(xnb.effect(x, *xnb.load_spec(os.path.join(HERE, 'Effects', spec)))))


def models():
    # The skip's broom: a small box with a BasicEffect (the code casts and sets DiffuseColor).
    x = xnb.Xnb()
    write('Models/Broom/broom-skip', '.xnb', x.build(xnb.model(x, 'box', (2.4, 0.8, 1.2))))
    # Terrain and sky draw nothing (zero-size mesh), but carry the effects whose parameters the code sets.
    effects_dir = os.path.join(HERE, 'Effects')
    x = xnb.Xnb()
    terrain = xnb.load_spec(os.path.join(effects_dir, 'Terrain.json'))
    write('Models/Terrain/level1', '.xnb', x.build(xnb.model(x, 'box', (0, 0, 0), effect_spec=terrain)))
    sky = {'reader': 'Curling09.SkyReader, Curling09', 'fields': [
        {'type': 'model', 'shape': 'box', 'size': [0, 0, 0], 'effect': 'Sky.json'},
        {'type': 'texture', 'width': 4, 'height': 4, 'color': [110, 160, 230, 255]}]}
    write('Models/Sky/skybox', '.xnb', xnb.custom(sky, effects_dir))
    # Trees (a model, then its instance transforms) and grass (InstancedModel: part count, then the
    # transforms) are blank: no meshes, no parts, no instances.
    tree = {'reader': 'Curling09.InstancedTreeModelReader, Curling09',
            'fields': [{'type': 'model'}, {'type': 'matrix_list'}]}
    for name in 'abcd':
        write('Models/Tree/tree-' + name, '.xnb', xnb.custom(tree, effects_dir))
    grass = {'reader': 'Curling09.InstancedModelReader, Curling09',
             'fields': [{'type': 'int32', 'value': 0}, {'type': 'matrix_list'}]}
    write('Models/Grass/grass-a', '.xnb', xnb.custom(grass, effects_dir))
    # The stone: a cylinder of the stone's size with the stone effect. The root bone lifts it by half its
    # height, so its base stands on the ice at the stone's position.
    stone = {'reader': 'CurlingGameCommon.Common.InstancedStoneModelReader, Curling09', 'fields': [
        {'type': 'model', 'shape': 'cylinder', 'size': [2 * STONE_RADIUS, STONE_HEIGHT, 2 * STONE_RADIUS],
         'effect': 'Stone.json'}]}
    lift = xnb.IDENTITY[:13] + [STONE_HEIGHT / 2] + xnb.IDENTITY[14:]
    data = xnb.custom(stone, effects_dir).replace(xnb.pk('16f', *xnb.IDENTITY), xnb.pk('16f', *lift), 1)
    write('Models/Stone/stone', '.xnb', data)


if __name__ == '__main__':
    kinds = {'textures': textures, 'fonts': fonts, 'audio': audio, 'effects': effects, 'models': models}
    for kind in sys.argv[1:] or list(kinds):
        kinds[kind]()
